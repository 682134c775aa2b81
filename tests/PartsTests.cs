/*
 * Checks single parts in isolation. It covers PlayerData's bests, ranks, world percent and reset,
 * and GameResourceManager's choice between parenting a spawned prefab and only copying its
 * position. It also checks that PrefabStripper removes everything but the mesh objects from a
 * tree.
 */
using UnityEngine;
using Xunit;

public class PartsTests : HostTest
{
    [Fact]
    public void PlayerDataKeepsBestsRanksAndResets()
    {
        Assert.True(PlayerData.RecordDistance(300f, EVehicle.F1));
        // An equal distance is not a new best, so the second call returns false.
        Assert.False(PlayerData.RecordDistance(300f, EVehicle.F1));
        // -1 means the distance earns no rank; 199 falls below every F1 rank, while the recorded
        // best ranks 1.
        Assert.Equal(-1, PlayerData.GetRank(EVehicle.F1, 199f));
        Assert.Equal(1, PlayerData.GetRank(EVehicle.F1, PlayerData.GetPersonalBest(EVehicle.F1)));
        // Ranks are per vehicle: 500 on the Truck ranks 2.
        Assert.Equal(2, PlayerData.GetRank(EVehicle.Truck, 500f));
        // worldRankPercent gives 0.5 for 300 and 0 for 900.
        Assert.Equal(0.5f, PlayerData.worldRankPercent(300f), 3);
        Assert.Equal(0f, PlayerData.worldRankPercent(900f), 3);

        // A Buggy best of 250 on top of the F1 best of 300 unlocks the truck, and Reset clears
        // both the bests and the unlock.
        PlayerData.RecordDistance(250f, EVehicle.Buggy);
        Assert.True(PlayerData.isTruckUnlocked);
        PlayerData.Reset();
        Assert.Equal(0f, PlayerData.GetPersonalBest(EVehicle.F1));
        Assert.False(PlayerData.isTruckUnlocked);
    }

    [Fact]
    public void GameResourceManagerParentsOrCopiesThePose()
    {
        Program.Boot();
        Transform anchor = new GameObject("Anchor").transform;
        anchor.position = new Vector3(1, 2, 3);
        // With true the spawn is parented to the anchor, placed at its position, and its model
        // hangs under the spawn itself.
        Pickup child = GameResourceManager.Get<Pickup>("Pickup", anchor, true);
        Assert.Equal(anchor, child.transform.parent);
        Assert.Equal(anchor.position, child.transform.position);
        Assert.Equal(child.transform, child.model.parent);

        // With false only the position is copied, and the copy stays at the scene root.
        GameObject copy = GameResourceManager.Get("BarrierBits", anchor, false);
        Assert.Null(copy.transform.parent);
        Assert.Equal(anchor.position, copy.transform.position);
        // Asking for a component the prefab lacks yields null.
        Assert.Null(GameResourceManager.Get<Vehicle>("Pickup"));
    }

    [Fact]
    public void PrefabStripperLeavesOnlyTheMeshes()
    {
        Program.Boot();
        GameObject root = new GameObject("Root");
        root.AddComponent<Collider>();
        root.AddComponent<Tweener>();
        GameObject clutch = new GameObject("Jumper_Clutch_Posed");
        clutch.transform.parent = root.transform;
        clutch.AddComponent<SkinnedMeshRenderer>();
        root.AddComponent<PrefabStripper>();
        // One short frame lets the stripper run.
        Run("wait 0.01");
        Assert.Empty(root.GetComponentsInChildren<MonoBehaviour>());
        Assert.Empty(root.GetComponentsInChildren<Collider>());
        // A destroyed Unity object compares as false: the child holding the skinned mesh is
        // destroyed whole, while the root survives with its scripts and colliders removed.
        Assert.False(clutch);
        Assert.True(root);
    }
}
