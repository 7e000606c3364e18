/*
 * Checks what the player sees and clicks. GUI calls are read as lines from Engine.Gui, which holds
 * only the last frame, and sounds and the cursor are read from Engine.Printed. Engine.Click only
 * marks a point, and a Button in the next frame whose rect contains that point counts as pressed,
 * so each click is followed by a Hold that runs that frame.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class InterfaceTest : Play
{
    [Fact]
    public void PauseKeyPausesAndUnpausesAndTheButtonsShowInstructionsAndReset()
    {
        // Pausing draws the Paused box and stops the music. The "up" press while paused leaves the
        // fox on (6,6).
        Hold(1, "pause");
        Assert.Contains("Box [400,250,300,100] Paused", Engine.Gui);
        Assert.Contains("sound: GameController stops music_main", Engine.Printed);
        Hold(1, "up");
        Assert.Equal(new[] { 6, 6 }, fox.coords);
        Hold(1, "pause");
        Assert.False(map.state_paused);
        Assert.Contains("sound: GameController plays music_main", Engine.Printed);

        // (150,575) is inside the button that opens the instructions box. A second click there
        // closes the box, and the game stays unpaused.
        Engine.Click(150, 575);
        Hold(1);
        Assert.Contains(Engine.Gui, line => line.StartsWith("Box [250,50,550,500] ~ Spirit of the Fox ~"));
        Engine.Click(150, 575);
        Hold(1);
        Assert.DoesNotContain(Engine.Gui, line => line.Contains("~ Spirit of the Fox ~"));
        Assert.False(map.state_paused);

        Hold(1, "up");
        // (50,575) resets the game. LoadLevel only runs at the end of the frame that clicked, so a
        // second frame is held to run the new scene.
        Engine.Click(50, 575);
        Hold(2);
        // The fox field still points at the fox of the old scene, so the new one is looked up by
        // name.
        Character new_fox = GameObject.Find("Fox").GetComponent<Character>();
        Assert.NotSame(fox, new_fox);
        Assert.Equal(new[] { 6, 6 }, new_fox.coords);
        // The old tiles were destroyed when the scene was emptied, so only the new 169 tiles are
        // counted.
        Assert.Equal(169, Count("Tile(Clone)"));
    }

    [Fact]
    public void HudFollowsTheFoxAndSpellButtonsShowWhenAffordableAndCast()
    {
        // 12 dreams cover Fireball (5) and Iron-Walled World (10) but not Banish All (20) or Iron
        // Body (15), so only two spell buttons show.
        fox.dreams = 12;
        fox.health = 2;
        Hold(1);
        Assert.Contains("Box [0,200,250,70] Score: " + fox.score, Engine.Gui);
        Assert.Contains("Box [0,270,250,70] Dreams: 12", Engine.Gui);
        Assert.Contains("Texture [3,0,60,25] meter_full", Engine.Gui);
        Assert.Contains("Box [800,150,150,100] Charge: False", Engine.Gui);
        Assert.Contains("Button [5,350,200,50] Q: Fireball (5)", Engine.Gui);
        Assert.Contains("Button [5,450,200,50] E: Iron-Walled World (10)", Engine.Gui);
        Assert.DoesNotContain(Engine.Gui, line => line.Contains("W: Banish All") || line.Contains("R: Iron Body"));

        // (100,375) lies inside the Fireball button [5,350,200,50], so the fireball is cast: 12 -
        // 5 leaves 7 dreams.
        Engine.Click(100, 375);
        Hold(2);
        Assert.Equal(7, fox.dreams);
        Assert.Equal(1, Count("fx_fireball(Clone)"));
        Hold(70, "z");
        Assert.Contains("Box [800,150,150,100] Charge: True", Engine.Gui);
    }

    [Fact]
    public void PopupsRiseFadeAndGoEffectsGoAfterThreeSecondsAndTheCursorChanges()
    {
        fox.SpawnPopupMessage("3");
        // The popup is the only GUIText in the scene, so Single finds it.
        GUIText popup = Engine.Objects.Select(g => g.GetComponent<GUIText>()).Single(t => t != null);
        float y = popup.transform.position.y;
        // After 10 frames (0.2 s) the popup has risen and faded. After 70 more (1.6 s in all) it
        // is gone.
        Hold(10);
        Assert.True(popup.transform.position.y > y);
        Assert.True(popup.material.color.a < 1);
        Hold(70);
        Assert.False(popup);

        // The spawner is made outside the scene by the GameObject constructor, and it uses the
        // fox's popup to spawn its text.
        SpawnPopUpText spawner = (SpawnPopUpText)new GameObject("Spawner", typeof(SpawnPopUpText)).GetComponent("SpawnPopUpText");
        spawner.popup = fox.popup;
        spawner.Spawn("Healed!");
        Assert.Contains(Engine.Objects, g => g.GetComponent<GUIText>() != null && g.GetComponent<GUIText>().text == "Healed!");

        fox.health = 3;
        fox.ChangeHealth(1, false);
        // The heal effect is still there at 140 frames (2.8 s) and gone by 160 (3.2 s).
        Hold(140);
        Assert.Equal(1, Count("fx_heal(Clone)"));
        Hold(20);
        Assert.Equal(0, Count("fx_heal(Clone)"));

        // The first click puts the pointer on the window, so the frame sends OnMouseEnter, which
        // prints the cursor change.
        Engine.Click(600, 10);
        Hold(1);
        Assert.Contains("cursor: cursor_texture", Engine.Printed);
    }
}
