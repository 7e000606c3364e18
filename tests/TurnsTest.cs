/*
 * Plays the hero's and the demons' turns, both by calling TileMap's turn methods directly and by
 * running Engine frames. Each test checks how darkness, claims, health, score and the end of the
 * game follow from those turns.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class TurnsTest : Play
{
    /// <summary>
    /// Each of the 169 tiles holds a harmony from 0 to 3, so this sum runs from 0 to 507.
    /// </summary>
    static int Darkness() { return Lands().Sum(t => t.harmony); }

    [Fact]
    public void DemonsSpawnOnlyOnDarkUnclaimedLandUpToSix()
    {
        // 50 calls yield only 6 demons. x*13+y gives each tile its own number, which shows that
        // the 6 stand on 6 different tiles.
        for (int i = 0; i < 50; i++) map.SpawnEnemy();
        Foe[] demons = Demons().Select(g => g.GetComponent<Foe>()).ToArray();
        Assert.Equal(6, demons.Length);
        Assert.Equal(6, demons.Select(d => d.coords[0] * 13 + d.coords[1]).Distinct().Count());
        Assert.All(demons, d => Assert.Equal(2, Land(d.coords[0], d.coords[1]).harmony));
        Assert.All(demons, d => Assert.True(Land(d.coords[0], d.coords[1]).claimed));
    }

    [Fact]
    public void DemonThatDestroysItsLandMovesToAFreshNeighbourOrVanishes()
    {
        // The demon's tile on (6,4) is set to 2, and its left and right neighbours to 0. FoeAct is
        // called until that tile reaches 3, capped at 500 calls, and Hold(1) then lets the demon's
        // move land.
        Foe mover = Demon(6, 4);
        Darken(6, 4, 2);
        Darken(5, 4, 0);
        Darken(7, 4, 0);
        for (int i = 0; i < 500 && Land(6, 4).harmony < 3; i++) map.FoeAct(mover.gameObject);
        Hold(1);
        Assert.True(mover);
        Assert.NotEqual(new[] { 6, 4 }, mover.coords);
        Assert.True(Land(mover.coords[0], mover.coords[1]).claimed);
        Assert.False(Land(6, 4).claimed);

        // All four neighbours of (9,6) are destroyed, so once its own tile goes the demon has
        // nowhere to move and must vanish.
        Foe stranded = Demon(9, 6);
        foreach (int[] xy in new[] { new[] { 8, 6 }, new[] { 10, 6 }, new[] { 9, 5 }, new[] { 9, 7 } }) Darken(xy[0], xy[1], 3);
        for (int i = 0; i < 500 && Land(9, 6).harmony < 3; i++) map.FoeAct(stranded.gameObject);
        Hold(1);
        Assert.False(stranded);
        Assert.False(Land(9, 6).claimed);
    }

    [Fact]
    public void HeroTurnHealsTheFoxAtTheGateAndTownsHealLandAndBringDreams()
    {
        fox.health = 1;
        // The fox at the gate has health 1, and a town is placed on (7,5). Frames run for up to
        // 5000 (100 s) until (7,4) heals from 1 to 0 and dreams arrive.
        map.PlaceHeroAt(fox, new[] { 7, 7 });
        map.PlaceStructure(new[] { 7, 5 }, "town", "Town");
        Darken(7, 5, 0);
        Darken(7, 4, 1);
        for (int i = 0; i < 5000 && (Land(7, 4).harmony == 1 || fox.dreams == 0); i++) Engine.Frame();
        Assert.Equal(0, Land(7, 4).harmony);
        Assert.True(fox.health > 1);
        Assert.True(fox.dreams > 0);

        int score = fox.score;
        for (int i = 0; i < 50 && fox.score == score; i++) Engine.Frame();
        // If every tile were at harmony 0, the score would be 3*169 = 507.
        Assert.Equal(3 * 169 - Darkness(), fox.score); //the healthy land
    }

    [Fact]
    public void DamagedFoxShowsAPopupSoundsLowHealthAndAtZeroTheGameIsOver()
    {
        Foe demon = Demon(7, 6);
        // The demon on (7,6), facing 2, hits the fox on (6,6). One hit leaves health 3 and shows a
        // red popup reading "1".
        demon.SetFacing(2);
        demon.Attack();
        Hold(2);
        Assert.Equal(3, fox.health);
        GUIText popup = Engine.Objects.Select(g => g.GetComponent<GUIText>()).Single(t => t != null);
        Assert.Equal("1", popup.text);
        Assert.Equal(Color.red, popup.color);
        demon.Attack();
        Hold(2);
        Assert.Contains("sound: Fox plays sound_lowhealth once", Engine.Printed);
        // Attacks go on, up to 5 more, until the fox's health reaches 0.
        for (int i = 0; i < 5 && fox.health > 0; i++)
        {
            demon.Attack();
            Hold(2);
        }
        Assert.Equal("game over", map.which_pause_state);
        Assert.Contains("sound: GameController plays music_lose", Engine.Printed);
        Assert.Contains(Engine.Gui, line => line.Contains("This world's fate is sealed"));
        Assert.Null(GameObject.Find("Fox"));
        int darkness = Darkness();
        // 300 frames (6 s) after the game ends, the land keeps darkening.
        Hold(300);
        Assert.True(Darkness() > darkness);
    }

    [Fact]
    public void GateDestroyedEndsTheGame()
    {
        // Destroying the gate tile on (7,7) ends the game in the next frame.
        Land(7, 7).ChangeHarmony(3);
        Hold(1);
        Assert.Equal("game over", map.which_pause_state);
        Assert.Contains("sound: GameController plays music_lose", Engine.Printed);
        Assert.Null(GameObject.Find("DecorativeGateEffects"));
    }

    [Fact]
    public void ChangeHarmonyKeepsToItsBoundsAndShowsTheTerrainsSprite()
    {
        // The tile starts at 0, so -1 changes nothing and returns false. Each rise shows the
        // terrain's sprite for that darkness, and -2 brings back the plain sprite.
        TileData land = Darken(6, 7, 0);
        SpriteRenderer sprite = land.GetComponent<SpriteRenderer>();
        foreach (string terrain in new[] { "desert", "dirt", "forest", "grass", "mountain", "water" })
        {
            land.terrain = terrain;
            Assert.False(land.ChangeHarmony(-1));
            Assert.True(land.ChangeHarmony(1));
            Assert.Equal(terrain + "1", sprite.sprite.name);
            land.ChangeHarmony(1);
            Assert.Equal(terrain + "2", sprite.sprite.name);
            land.ChangeHarmony(-2);
            Assert.Equal(terrain, sprite.sprite.name);
        }
        // A change of 0 returns false. +9 from 0 is held at 3, which hides the sprite, and going
        // back down to 2 shows it again.
        Assert.False(land.ChangeHarmony(0));
        Assert.True(land.ChangeHarmony(9));
        Assert.Equal(3, land.harmony);
        Assert.False(sprite.enabled);
        land.ChangeHarmony(-1);
        Assert.True(sprite.enabled);
    }
}
