/*
 * Exercises the library's standalone helpers: time formatting and bucketing, exception chains, a
 * bounded queue, heading and geometry math, MD5 hashing, and a line reader that can step back one
 * line.
 */
using AcarsLib.Errors;
using AcarsLib.Utils;
using AcarsLib.Utils.Data;
using FSUIPC;
using GeoCoordinatePortable;
using Xunit;

namespace AcarsLib.Tests;

public class UtilsTests
{
    [Fact]
    public void HumanReadableTimeShowsHoursOnlyWhenPresent()
    {
        // One day and two hours print as 26 hours, so days fold into the hours part rather than
        // getting their own field.
        Assert.Equal("26h 05m 07s", DateTimeUtils.HumanReadableTime(new TimeSpan(1, 2, 5, 7)));
        Assert.Equal("24h 00m 00s", DateTimeUtils.HumanReadableTime(TimeSpan.FromHours(24)));
        Assert.Equal("02h 05m 07s", DateTimeUtils.HumanReadableTime(new TimeSpan(2, 5, 7)));
        // With the second argument false, five minutes prints as 05m alone, with neither an hours
        // part nor a seconds part.
        Assert.Equal("05m", DateTimeUtils.HumanReadableTime(TimeSpan.FromMinutes(5), false));
    }

    [Fact]
    public void ToIso8601WritesUtc()
    {
        // A UTC DateTime gets the Z suffix and no fractional seconds.
        Assert.Equal("2026-01-02T03:04:05Z", DateTimeUtils.ToIso8601(new DateTime(2026, 1, 2, 3, 4, 5, DateTimeKind.Utc)));
    }

    [Fact]
    public void TimeRangeStringPicksTheBucketAboveThePreviousBound()
    {
        // The argument is in minutes. A negative count lands in the first bucket, 700 minutes
        // (11h40m) in 11-12hr, 1141 (19h01m) in 19-20hr, and anything past 1200 in the open-ended
        // bucket.
        Assert.Equal("0-30m", DateTimeUtils.TimeRangeString(-5));
        Assert.Equal("0-1hr", DateTimeUtils.TimeRangeString(45));
        Assert.Equal("1-2hr", DateTimeUtils.TimeRangeString(61));
        Assert.Equal("11-12hr", DateTimeUtils.TimeRangeString(700));
        Assert.Equal("19-20hr", DateTimeUtils.TimeRangeString(1141));
        Assert.Equal("> 20hr", DateTimeUtils.TimeRangeString(1201));
    }

    [Fact]
    public void GetPrettyDateCountsBackFromNow()
    {
        Assert.Equal("just now", DateTimeUtils.GetPrettyDate(DateTime.Now.AddSeconds(-10)));
        // The extra second keeps each elapsed time strictly past its whole number of units.
        Assert.Equal("5 minutes ago", DateTimeUtils.GetPrettyDate(DateTime.Now.AddMinutes(-5).AddSeconds(-1)));
        Assert.Equal("3 hours ago", DateTimeUtils.GetPrettyDate(DateTime.Now.AddHours(-3).AddSeconds(-1)));
        Assert.Equal("yesterday", DateTimeUtils.GetPrettyDate(DateTime.Now.AddDays(-1).AddSeconds(-1)));
        // Eight days gives 2 weeks, so a partial week rounds up. A future date, or one 31 days
        // back, gives null.
        Assert.Equal("2 weeks ago", DateTimeUtils.GetPrettyDate(DateTime.Now.AddDays(-8)));
        Assert.Null(DateTimeUtils.GetPrettyDate(DateTime.Now.AddDays(2)));
        Assert.Null(DateTimeUtils.GetPrettyDate(DateTime.Now.AddDays(-31)));
    }

    [Fact]
    public void InnerExceptionIteratorYieldsEachInnerException()
    {
        var parent = new Exception("a", new Exception("b", new Exception("c")));
        // The outer exception itself is not yielded, only the chain below it, outermost first.
        Assert.Equal(new[] { "b", "c" }, ExceptionHelper.InnerExceptionIterator(parent).Select(e => e.Message));
    }

    [Fact]
    public void FixedQueueDropsTheOldestItems()
    {
        var queue = new FixedQueue<int>(3);
        // An empty queue throws NoItemsInQueue rather than returning a default pair.
        Assert.Throws<NoItemsInQueue>(() => queue.GetFirstLast());

        for (var i = 1; i <= 5; i++)
            queue.Add(i);

        // With capacity 3, adding 1 to 5 leaves 3, 4 and 5. An index beyond the count falls back
        // to the whole queue.
        Assert.Equal((3, 5), queue.GetFirstLast());
        Assert.Equal((4, 5), queue.GetFromIndex(2));
        Assert.Equal((3, 5), queue.GetFromIndex(10));
    }

    [Fact]
    public void HeadingsWrapAroundNorth()
    {
        // -10 wraps to 350, and 370.7 comes back as exactly 10, with the fraction dropped.
        Assert.Equal(350, GeometryUtils.NormalizeHeading(-10));
        Assert.Equal(10, GeometryUtils.NormalizeHeading(370.7));
        // Headings 20 degrees apart across north count as the same general direction; headings 90
        // degrees apart do not.
        Assert.True(GeometryUtils.FacingGeneralDirection(350, 10));
        Assert.False(GeometryUtils.FacingGeneralDirection(0, 90));
    }

    [Fact]
    public void SplitLineInterpolatesAndEndsWithBothEndpoints()
    {
        var p1 = new GeoCoordinate(10, 20);
        var p2 = new GeoCoordinate(12, 24);
        // Four steps of a quarter of the difference, (0.5, 1) each, put index 1 at 10.5, 21. The
        // two endpoint objects themselves are then appended, giving six entries.
        var points = GeometryUtils.SplitLine(p1, p2, 4);

        Assert.Equal(6, points.Length);
        Assert.Equal(10.5, points[1].Latitude, 9);
        Assert.Equal(21, points[1].Longitude, 9);
        Assert.Same(p1, points[4]);
        Assert.Same(p2, points[5]);
    }

    [Fact]
    public void DistanceToEdgesMeasuresToTheNearerSide()
    {
        // Runway heading north from the equator, 0.001 degrees wide; its left edge is the meridian.
        var runway = new FsRunway
        {
            GeoBounds = new[]
            {
                new GeoCoordinate(0, 0), new GeoCoordinate(0, 0.001),
                new GeoCoordinate(0.01, 0.001), new GeoCoordinate(0.01, 0)
            }
        };
        // 0.001 degrees of longitude at the equator: 6371000 * 0.001 * pi / 180 = 111.19 m.
        var west = new FsLatLonPoint(new FsLatitude(0.006), new FsLongitude(-0.001));
        var east = new FsLatLonPoint(new FsLatitude(0.006), new FsLongitude(0.003));

        // West lies 0.001 degrees outside the left edge. East lies 0.002 degrees past the right
        // edge but 0.003 degrees from the left, and the result is the nearer 222.39 m.
        Assert.Equal(111.19, GeometryUtils.DistanceToEdges(west, runway), 1);
        Assert.Equal(222.39, GeometryUtils.DistanceToEdges(east, runway), 1);
    }

    [Fact]
    public void Md5GivesUppercaseHex()
    {
        // The standard MD5 digest of "abc", in uppercase hex.
        Assert.Equal("900150983CD24FB0D6963F7D28E17F72", Hash.MD5("abc"));
    }

    [Fact]
    public void LineReaderRepeatsTheLastLineAfterRewind()
    {
        var path = Path.GetTempFileName();
        File.WriteAllText(path, "a\nb\n");
        using var reader = new LineReader(path);

        Assert.Equal("a", reader.ReadLine());
        // RewindLine makes the next ReadLine return the line just read; after the last line,
        // ReadLine gives null.
        reader.RewindLine();
        Assert.Equal("a", reader.ReadLine());
        Assert.Equal("b", reader.ReadLine());
        Assert.Null(reader.ReadLine());
    }
}
