/*
 * Checks PlaceService through SiteHost by running each command against a fresh temporary site
 * whose App_Data/Markers.txt holds one marker per line as type;latitude;longitude. Each test
 * compares Run's output, which is the result code (if any) followed by the listing, and after a
 * change also checks the file that is left.
 */
using System;
using System.IO;
using Example;
using Xunit;

public class PlaceServiceTests
{
    // A fresh copy of the example's site folder, with its own Markers.txt (none when null).
    static string Site(string markers)
    {
        string site = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(Path.Combine(site, "bin"));
        Directory.CreateDirectory(Path.Combine(site, "App_Data"));
        string built = AppDomain.CurrentDomain.BaseDirectory;
        File.Copy(Path.Combine(built, "Web.config"), Path.Combine(site, "Web.config"));
        // Both assemblies go in bin so the new application domain can load SiteHost and the
        // service.
        foreach (string assembly in new[] { "Example.exe", "Service.dll" })
            File.Copy(Path.Combine(built, assembly), Path.Combine(site, "bin", assembly));
        if (markers != null)
            File.WriteAllText(Markers(site), markers);
        return site;
    }

    static string Markers(string site) => Path.Combine(site, "App_Data", "Markers.txt");

    /// <summary>
    /// Line endings are normalized because WriteLine uses the platform newline.
    /// </summary>
    static string Run(string site, params string[] args) => SiteHost.Create(site).Run(args).Replace("\r\n", "\n");

    [Fact]
    public void GetPlacesListsTheMarkers()
    {
        Assert.Equal("A;25.1;121.5\nB;25.2;121.6\n", Run(Site("A;25.1;121.5\nB;25.2;121.6\n")));
    }

    [Fact]
    public void AddPlaceAppendsTheMarker()
    {
        string site = Site("A;25.1;121.5\n");
        Assert.Equal("1\nA;25.1;121.5\nB;25.2;121.6\n", Run(site, "add", "B", "25.2", "121.6"));
        Assert.Equal("A;25.1;121.5\nB;25.2;121.6\n", File.ReadAllText(Markers(site)).Replace("\r\n", "\n"));
    }

    [Fact]
    public void DelPlaceRemovesEveryCopyAndKeepsTheOrder()
    {
        // A appears twice among B and C; deleting A drops both copies and leaves B then C.
        string site = Site("A;25.1;121.5\nB;25.2;121.6\nA;25.1;121.5\nC;25.3;121.7\n");
        Assert.Equal("1\nB;25.2;121.6\nC;25.3;121.7\n", Run(site, "del", "A", "25.1", "121.5"));
        Assert.Equal("B;25.2;121.6\nC;25.3;121.7\n", File.ReadAllText(Markers(site)).Replace("\r\n", "\n"));
    }

    [Fact]
    public void DelPlaceOfTheLastMarkerEmptiesTheFileButAnEmptyFieldChangesNothing()
    {
        string site = Site("A;25.1;121.5\nA;25.1;121.5\n");
        // Both copies go, leaving an empty file and an empty listing.
        Assert.Equal("1\n", Run(site, "del", "A", "25.1", "121.5"));
        Assert.Equal("", File.ReadAllText(Markers(site)));
        site = Site("A;25.1;121.5\n");
        // An empty type gives code 0, and the file stays as it was.
        Assert.Equal("0\nA;25.1;121.5\n", Run(site, "del", "", "25.1", "121.5"));
        Assert.Equal("A;25.1;121.5\n", File.ReadAllText(Markers(site)));
    }

    [Theory]
    [InlineData("A", "25.1")]
    [InlineData("", "25.3")]
    public void AddPlaceRefusesADuplicateOrAnEmptyField(string type, string latitude)
    {
        string site = Site("A;25.1;121.5\n");
        Assert.Equal("0\nA;25.1;121.5\n", Run(site, "add", type, latitude, "121.5"));
        Assert.Equal("A;25.1;121.5\n", File.ReadAllText(Markers(site)));
    }

    [Fact]
    public void AddPlaceWithoutMarkersFileCreatesNone()
    {
        string site = Site(null);
        // With no Markers.txt the add reports 0, nothing is listed and no file is created.
        Assert.Equal("0\n", Run(site, "add", "A", "25.1", "121.5"));
        Assert.False(File.Exists(Markers(site)));
    }

    [Fact]
    public void GetPlacesSkipsALineWithAnEmptyField()
    {
        // The A line has an empty latitude and is left out of the listing.
        Assert.Equal("B;25.2;121.6\n", Run(Site("A;;121.5\nB;25.2;121.6\n")));
    }
}
