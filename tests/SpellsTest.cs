/*
 * Checks each spell key (q, w, e, r) against its cost in dreams. Dreams are set on the fox just
 * before the key's frame, then the dreams left and the spell's effect are read back.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class SpellsTest : Play
{
    [Fact]
    public void FireballCostsFiveAndHurtsADemonInLineForFive()
    {
        Foe demon = Demon(9, 6);
        // With 4 dreams, one short of 5, "q" casts nothing. With 5 dreams the cast leaves 0.
        fox.dreams = 4;
        Hold(1, "q");
        Assert.Equal(0, Count("fx_fireball(Clone)"));
        fox.dreams = 5;
        Hold(1, "q");
        Assert.Equal(0, fox.dreams);
        // 20 frames (0.4 s) let the fireball travel from (6,6) to the demon on (9,6). Its 5 damage
        // slays a demon of health 3.
        Hold(20);
        Assert.Contains("Foe took damage: -5", Engine.Printed);
        Assert.False(demon);
    }

    [Fact]
    public void BanishAllCostsTwentyAndEveryDemonVanishes()
    {
        Demon(4, 6);
        Demon(8, 8);
        fox.dreams = 20;
        Hold(1, "w");
        Assert.Empty(Demons());
        Assert.Equal(0, fox.dreams);
    }

    [Fact]
    public void IronWalledWorldAtTheGateWinsOnlyWithAllFourCornersSealed()
    {
        // Each corner is first set to harmony 0, because at distance 14 from the gate StartTest's
        // rule gives it 3, which is destroyed.
        int[][] corners = { new[] { 0, 0 }, new[] { 0, 12 }, new[] { 12, 0 }, new[] { 12, 12 } };
        foreach (int[] corner in corners)
        {
            Darken(corner[0], corner[1], 0);
            map.PlaceHeroAt(fox, corner);
            fox.dreams = 10;
            Hold(1, "e");
            Assert.Equal("seal", Land(corner[0], corner[1]).structure);
            Assert.Equal(0, fox.dreams);

            map.PlaceHeroAt(fox, new[] { 7, 7 });
            fox.dreams = 10;
            Hold(1, "e");
            Assert.Equal(0, fox.dreams);
            // foreach yields the same array objects, so this reference test is true only for the
            // last corner. The game pauses only once all four corners are sealed.
            Assert.Equal(corner == corners[3], map.state_paused);
        }
        Assert.Equal("win", map.which_pause_state);
        Assert.Contains("sound: GameController plays music_win", Engine.Printed);
        Assert.Contains(Engine.Gui, line => line.Contains("This world has been saved"));
    }

    [Fact]
    public void IronWalledWorldNeedsTheCornersNotDestroyed()
    {
        // The corners are left destroyed, so none is sealed, and the cast at the gate that follows
        // does not win.
        foreach (int[] corner in new[] { new[] { 0, 0 }, new[] { 0, 12 }, new[] { 12, 0 }, new[] { 12, 12 } })
        {
            map.PlaceHeroAt(fox, corner);
            fox.dreams = 10;
            Hold(1, "e");
        }
        map.PlaceHeroAt(fox, new[] { 7, 7 });
        fox.dreams = 10;
        Hold(1, "e");
        Assert.False(map.state_paused);
    }

    [Fact]
    public void IronBodyCostsFifteenAndRaisesHealthUpToEight()
    {
        fox.dreams = 15;
        Hold(1, "r");
        Assert.Equal(0, fox.dreams);
        Assert.Equal(5, fox.health_max);
        Assert.Equal(5, fox.health);
        // With health_max already at 8, the cast is refused and the 15 dreams are kept.
        fox.health_max = 8;
        fox.dreams = 15;
        Hold(1, "r");
        Assert.Equal(8, fox.health_max);
        Assert.Equal(15, fox.dreams);
    }
}
