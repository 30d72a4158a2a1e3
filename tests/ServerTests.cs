/*
 * Checks the songs that the menu fetches from a music server, which are appended after the three
 * built-in ones. An online song is downloaded on first play into the save folder and read from
 * there afterwards. The file also covers a song name that would reach outside that folder, an
 * unreachable server, and ad unit ids delivered from the server. Until polls a condition while the
 * game runs, and Proxy points the game at a MusicServer started in the test.
 */
using System.IO;
using System.Text;
using Evsanor;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class ServerTests : GameTest
{
    [Fact]
    public void OnlineSongsFollowTheLocalOnesLockedOrFreeByPrice()
    {
        Start();
        // Online songs arrive asynchronously, so the test waits until a sixth entry exists.
        Until(() => Find("Song(Clone)", 6) != null);

        Assert.Equal("Ocean", Text("SongTitle", 4));
        Assert.True(Shown(Find("Song(Clone)", 4), "Play"));
        Assert.True(Shown(Find("Song(Clone)", 5), "WatchAd"));
        // Each online song shows Play, WatchAd or a diamond Price depending on its server data.
        // The second price label reads 40.
        Assert.True(Shown(Find("Song(Clone)", 6), "Price"));
        Assert.Equal("40", Text("DiamondPrice", 2));
    }

    [Fact]
    public void AnOnlineSongIsDownloadedOnceThenReadFromTheSaveFolder()
    {
        string file = Path.Combine(save, "Ocean.mp3");
        Start();
        Until(() => Find("Song(Clone)", 6) != null);
        Do("click Song(Clone)#4 ClickPlay");
        Assert.Equal("Downloading...", Text("LoadingText"));
        Until(() => SceneManager.GetActiveScene().buildIndex == 1);
        Assert.True(File.Exists(file));
        Assert.Equal("Ocean", GameManager.instance.selectedMusic.clip.name);
        // The base speed of 9 comes from the server entry, not from a built-in song.
        Assert.Equal(9f, GameManager.instance.selectedMusic.baseSpeed);

        // Overwriting the cached file with "kept" proves that the second play reads the saved copy
        // instead of downloading again.
        File.WriteAllText(file, "kept");
        Start();
        Until(() => Find("Song(Clone)", 6) != null);
        Do("click Song(Clone)#4 ClickPlay");
        Until(() => SceneManager.GetActiveScene().buildIndex == 1);
        Assert.Equal("kept", Encoding.UTF8.GetString(GameManager.instance.selectedMusic.clip.data));
    }

    [Fact]
    public void ASongNameLeadingOutOfTheSaveFolderIsRefused()
    {
        string root = Path.Combine(Path.GetDirectoryName(save), "www");
        Directory.CreateDirectory(Path.Combine(root, "songs", "PHP"));
        File.WriteAllText(Path.Combine(root, "songs", "PHP", "GetDatabase.php"), "[{\"ID\":1,\"Nama\":\"../Escape\",\"Path\":\"\",\"Price\":0,\"Speed\":9}]");
        // "songs/../Escape.mp3" puts the file directly under the server root, so a download of
        // "../Escape" would find it.
        File.WriteAllText(Path.Combine(root, "songs", "..", "Escape.mp3"), "x");
        var own = new MusicServer(root, 0);
        own.Start();
        Proxy(own.Port);
        Start();
        Until(() => Find("Song(Clone)", 4) != null);
        Do("click Song(Clone)#4 ClickPlay", "wait 3");
        own.Stop();

        Assert.Contains("Invalid music name: ../Escape", output.ToString());
        // The refused name must leave no file beside the save folder, and the menu scene stays
        // active.
        Assert.False(File.Exists(Path.Combine(save, "../Escape.mp3")));
        Assert.Equal(0, SceneManager.GetActiveScene().buildIndex);
    }

    [Fact]
    public void WithTheServerDownTheLocalSongsStillPlay()
    {
        // Starting and then stopping a server yields a port with nothing listening on it, so every
        // fetch fails.
        var down = new MusicServer(".", 0);
        down.Start();
        down.Stop();
        Proxy(down.Port);
        Start();
        Do("wait 1");

        Assert.Null(Find("Song(Clone)", 4));
        Do("click Song(Clone)#1 ClickPlay", "wait 2.2");
        Assert.Equal(1, SceneManager.GetActiveScene().buildIndex);
    }

    [Fact]
    public void DownloadedAdUnitIdsReplaceTheBuiltInOnes()
    {
        Start();
        Until(() => output.ToString().Contains("Banner shown: ca-app-pub-1111111111111111/1000000001"));
        Do("click MainMenuManager GetBonusDiamond");
        Assert.Contains("Rewarded video shown: ca-app-pub-1111111111111111/1000000003", output.ToString());

        Saved("isRemove", 1);
        Start();
        // Output is cleared after the second Start so only banner calls made after "isRemove" is
        // saved are counted.
        output.GetStringBuilder().Clear();
        Do("click AdsManager HideBanner", "click AdsManager ShowBanner", "wait 1");
        Assert.DoesNotContain("Banner shown", output.ToString());
    }
}
