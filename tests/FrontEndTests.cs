/*
 * Drives the front end through HostTest's scripted Run commands and asserts on the strings they
 * return. It covers which stars and vehicle buttons show for a recorded best, how the unlock-code
 * field and its popups react, and how a boot argument or a race result unlocks the truck. It also
 * checks how choosing a car goes through the loading screen into a race. Each test starts from
 * Program.Boot or StartRace, then reads state back from PlayerData, MainScreen and the spawned
 * game objects.
 */
using UnityEngine;
using Xunit;

public class FrontEndTests : HostTest
{
    [Fact]
    public void StarsFollowEachBestAndTheTruckStartsLocked()
    {
        // With 310 recorded for F1 the screen must show F1Star1 but not F1Star2, and no Buggy star
        // at all, since Buggy has no best yet.
        PlayerData.RecordDistance(310f, EVehicle.F1);
        Program.Boot();
        string[] shown = Run("show");
        Assert.Contains("F1Star1", shown);
        Assert.DoesNotContain("F1Star2", shown);
        Assert.DoesNotContain("BuggyStar0", shown);
        Assert.Contains("TruckLocked", shown);
        // Assert.Contains on a string array compares whole entries, so "TruckLocked" being present
        // does not satisfy this check for "Truck".
        Assert.DoesNotContain("Truck", shown);
    }

    [Fact]
    public void WrongCodeFailsAndClearsTheFieldThenTheRightCodeInAnyCaseUnlocks()
    {
        Program.Boot();
        // The short wait lets the popup appear before "show"; "text field: " with nothing after
        // the colon proves the field was emptied after the failure.
        string[] wrong = Run("type abc", "key Return", "wait 0.1", "show");
        Assert.Contains("[sound] failure", wrong);
        Assert.Contains("PopupTitle: Wrong code", wrong);
        Assert.Contains("text field: ", wrong);

        // Enter is ignored while a popup shows.
        Run("type su54nn3", "key Return");
        Assert.False(PlayerData.isTruckUnlocked);
        Assert.DoesNotContain("Popup", Run("click OK", "show"));

        // The field still holds the code typed earlier, so Return alone now submits it.
        string[] right = Run("key Return", "wait 1", "show");
        Assert.True(PlayerData.truckCodeEntered);
        Assert.Contains("[tracking] UnlockedCode", right);
        Assert.Contains("PopupTitle: Truck unlocked!", right);
        Assert.Contains("Truck", right);

        // Enter does nothing once the truck is unlocked.
        Assert.DoesNotContain("[tracking] UnlockedCode", Run("click OK", "key Return", "wait 1"));
    }

    [Fact]
    public void TheLinkUnlocksTheTruck()
    {
        // The boot argument alone unlocks the truck on start, with no typed code.
        Program.Boot("ref=combi");
        string[] shown = Run("wait 1", "show");
        Assert.True(PlayerData.truckCodeEntered);
        Assert.Contains("PopupTitle: Truck unlocked!", shown);
        Assert.Contains("Truck", shown);
    }

    [Fact]
    public void FirstRanksWithF1AndBuggyUnlockTheTruckWithAPopupOnTheNextFrontEnd()
    {
        PlayerData.RecordDistance(200f, EVehicle.F1);
        StartRace("Buggy");
        Launch();
        player.distanceTraveled = 250f;
        // The key combination ends the race at once, so the 250 set just before is what gets
        // recorded for Buggy.
        Run("wait 0.1", "key RightAlt+RightControl+Z", "wait 0.1");
        Assert.Equal(EStage.RESULTS, game.stage);
        Assert.True(MainScreen.combiJustUnlocked);

        // The popup is deferred: combiJustUnlocked holds from the results until the menu is
        // reached, and it is cleared once the popup has shown there.
        string[] shown = Run("click Pause", "click Menu", "wait 1", "show");
        Assert.Contains("[tracking] UnlockedRaces", shown);
        Assert.Contains("PopupTitle: Truck unlocked!", shown);
        Assert.Contains("BuggyStar0", shown);
        Assert.False(MainScreen.combiJustUnlocked);
    }

    [Fact]
    public void ACarStartsARaceThroughTheLoadingScreen()
    {
        Program.Boot();
        // After 0.01 s only the first loading light is lit; by one second the Game level has
        // loaded and the race sits in INTRO.
        string[] clicked = Run("click F1", "wait 0.01", "show");
        Assert.Contains("[tracking] Race: F1", clicked);
        Assert.Contains("Light0", clicked);
        Assert.DoesNotContain("Light3", clicked);

        string[] loaded = Run("wait 1", "show");
        Assert.Equal("Game", Application.loadedLevelName);
        Assert.Contains("[sound] F1_idle", loaded);
        Assert.Contains("Pause", loaded);
        Assert.Equal(EStage.INTRO, game.stage);
        Assert.Equal(EVehicle.F1.ToString(), player.name);
        System.Collections.Generic.List<TrackItem> items = TrackManager.Instance.items;
        // The spawned track must hold more than 20 items, and no two items on the same track may
        // be closer than MIN_ITEM_GAP.
        Assert.True(items.Count > 20);
        Assert.DoesNotContain(items, a => items.Exists(b => b != a && b.track == a.track
            && Vector3.Distance(a.transform.position, b.transform.position) < TrackItem.MIN_ITEM_GAP));
    }
}
