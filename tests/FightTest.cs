/*
 * Plays movement and fights in the World scene that Play reloads before each test, so each test
 * starts with the fox on (6,6) and no demons placed by earlier tests. Keys are held for a counted
 * number of 0.02 s frames through Hold, demons are put on chosen tiles through Demon, and the
 * fox's coords, health, dreams and charge are read back.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class FightTest : Play
{
    [Fact]
    public void ArrowsMoveTheFoxUnlessTheEdgeDestroyedLandOrADemonStopsIt()
    {
        // A single frame of "up" moves the fox from (6,6) to (6,7), and its transform follows in
        // that same frame.
        Hold(1, "up");
        Assert.Equal(new[] { 6, 7 }, fox.coords);
        Assert.Equal(7, fox.transform.position.y);
        // Raising the tile above by 3 destroys it, so the next "up" leaves the fox on (6,7).
        Land(6, 8).ChangeHarmony(3);
        Hold(1, "up");
        // The demon on (5,7) blocks the "left" move.
        Demon(5, 7);
        Hold(1, "left");
        Assert.Equal(new[] { 6, 7 }, fox.coords);
        // From the corner (0,0), "left" and "down" lead to -1 on an axis, which CheckMove refuses.
        map.PlaceHeroAt(fox, new[] { 0, 0 });
        Hold(1, "left");
        Hold(1, "down");
        Assert.Equal(new[] { 0, 0 }, fox.coords);
    }

    [Fact]
    public void ChargedStrikeHurtsADemonAndSlayingItGivesItsDreamsAndFreesItsTile()
    {
        Foe demon = Demon(7, 6);
        // 70 frames of z are past the 65 that StrikeNeedsTheChargeAtExactlyOne shows a full charge
        // needs, so z with "right" strikes the demon on (7,6) next to the fox.
        Hold(70, "z");
        Hold(1, "z", "right");
        Hold(1, "z"); //the hit lands in the next physics step
        // The demon starts at health 3, and one charged strike leaves it at 1, so the second
        // strike slays it.
        Assert.Equal(1, demon.health);
        Hold(70, "z");
        int dreams = fox.dreams;
        Hold(1, "z", "right");
        Hold(1, "z");
        // Assert.False on the Foe checks that it has been destroyed.
        Assert.False(demon);
        Assert.Equal(dreams + 1, fox.dreams);
        Assert.False(Land(7, 6).claimed);
    }

    [Fact]
    public void OrbSteeredIntoTheGateHealsTheFoxsTileAndItsNeighbours()
    {
        Darken(6, 6, 2);
        Darken(5, 6, 2);
        // 200 frames is 4 s at most. Each frame holds space and steers toward the gate on (7,7),
        // using the fox's position until the orb exists, so the first step from (6,6) is "right"
        // and "up".
        for (int i = 0; i < 200 && !Engine.Printed.Contains("StopSpellOrb"); i++) //steered at the gate as it drifts
        {
            Vector3 orb = fox.charge_orb_instance ? fox.charge_orb_instance.transform.position : fox.transform.position;
            Hold(1, "space", orb.x < 7 ? "right" : "left", orb.y < 7 ? "up" : "down");
        }
        Assert.Contains("Got the gate-struck message over here in TileMap!", Engine.Printed);
        Assert.True(Land(6, 6).harmony < 2);
        Assert.True(Land(5, 6).harmony < 2);
    }

    [Fact]
    public void OrbStrikingADemonOnlyEndsTheCast()
    {
        // With the fox on (5,5) and the demon on (4,5), the orb steered left meets the demon
        // before anything else.
        map.PlaceHeroAt(fox, new[] { 5, 5 });
        Darken(5, 5, 2);
        Foe demon = Demon(4, 5);
        for (int i = 0; i < 50 && !Engine.Printed.Contains("StopSpellOrb"); i++) //steered left, and back to the row as it drifts
            Hold(1, "space", "left", fox.charge_orb_instance && fox.charge_orb_instance.transform.position.y < 5 ? "up" : "down");
        Assert.Contains("StopSpellOrb", Engine.Printed);
        Assert.DoesNotContain("Got the gate-struck message over here in TileMap!", Engine.Printed);
        // The cast ends with the fox's tile still at 2 and the demon still at health 3.
        Assert.Equal(2, Land(5, 5).harmony);
        Assert.Equal(3, demon.health);
    }

    [Fact]
    public void CheckMoveKeepsToTheMapAndOffDestroyedLand()
    {
        // Tiles run 0..12 on each axis, so -1 and 13 are refused on both axes.
        Assert.True(map.CheckMove(new[] { 6, 7 }));
        Assert.False(map.CheckMove(new[] { -1, 6 }));
        Assert.False(map.CheckMove(new[] { 13, 6 }));
        Assert.False(map.CheckMove(new[] { 6, -1 }));
        Assert.False(map.CheckMove(new[] { 6, 13 }));
        Land(6, 7).ChangeHarmony(3);
        Assert.False(map.CheckMove(new[] { 6, 7 }));
    }

    [Fact]
    public void HitsOfTheSameFactionDoNothing()
    {
        Foe striker = Demon(8, 6);
        Foe target = Demon(9, 6);
        // Both strikers are demons, so whatever the hit reaches, the target keeps health 3 after
        // the two frames that give the hit its physics step.
        striker.SetFacing(0);
        striker.Attack();
        Hold(2);
        Assert.Equal(3, target.health);
    }

    [Fact]
    public void StrikeNeedsTheChargeAtExactlyOne()
    {
        // Each Hold presses z down again. After 64 frames the charge is still below 1, so "right"
        // spawns no strike. The 65th frame brings it to exactly 1, and only then does "right"
        // spawn one fx_melee.
        Hold(63, "z");
        Hold(1, "z", "right");
        Assert.True(fox.charge_level < 1);
        Assert.Equal(0, Count("fx_melee(Clone)"));
        Hold(1, "z");
        Assert.Equal(1, fox.charge_level);
        Hold(1, "z", "right");
        Assert.Equal(1, Count("fx_melee(Clone)"));
    }
}
