// The host's part of Unity for Spirit of the Fox, in a terminal: loads the World scene, then plays it
// frame by frame (0.02 s each) as standard input asks, and shows what each step printed and drew.
// Not part of the game: the game is src/Assets/Scripts.
using System;
using System.Linq;
using UnityEngine;

public static class Program
{
    const int WORLD_SIZE = 13;
    static readonly string[] MARKED = { "gate", "town", "orb", "fireball", "demon", "fox" }; //a later one shows over an earlier one

    public static void Main()
    {
        World.Register();
        Application.LoadLevel("World");
        Engine.Frame(); //loads and starts the scene
        Engine.Frame(); //its first frame draws the HUD
        Console.WriteLine("Lines: keys held (up down left right z space q w e r pause) and a number of frames, a bare number to wait, or 'click X Y'.");
        Console.WriteLine("Map: terrain and darkness 0..2 (.... destroyed); @ fox, V demon, G gate, T town, o spell orb, * fireball. Top row is y=12.");
        Show();
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            int frames = 1;
            try
            {
                if (words.Length == 3 && words[0] == "click")
                {
                    Engine.Press();
                    Engine.Click(float.Parse(words[1]), float.Parse(words[2]));
                }
                else
                {
                    if (words.Length > 0 && int.TryParse(words[words.Length - 1], out frames)) words = words.Take(words.Length - 1).ToArray();
                    else frames = 1;
                    Engine.Press(words);
                }
            }
            catch (Exception e) when (e is ArgumentException || e is FormatException)
            {
                Console.WriteLine(e.Message);
                continue;
            }
            for (int i = 0; i < frames; i++) Engine.Frame();
            Show();
        }
    }

    //What the frames printed, the map as the sprites show it, then the HUD and popups of the last frame
    static void Show()
    {
        Console.WriteLine("--- t=" + Time.time.ToString("0.00") + "s");
        foreach (string printed in Engine.Printed) Console.WriteLine(printed);
        Engine.Printed.Clear();

        string[,] ground = new string[WORLD_SIZE, WORLD_SIZE];
        int[,] marks = new int[WORLD_SIZE, WORLD_SIZE]; //1 + the index in MARKED of what shows on the tile
        foreach (GameObject g in Engine.Objects)
        {
            SpriteRenderer r = g.GetComponent<SpriteRenderer>();
            int x = (int)Math.Round(g.transform.position.x), y = (int)Math.Round(g.transform.position.y);
            if (r == null || !r.enabled || r.sprite == null || x < 0 || y < 0 || x >= WORLD_SIZE || y >= WORLD_SIZE) continue;
            string s = r.sprite.name;
            int m = Array.IndexOf(MARKED, s) + 1;
            if (m > 0) marks[x, y] = Math.Max(marks[x, y], m);
            else ground[x, y] = s.Substring(0, 2) + (char.IsDigit(s[s.Length - 1]) ? s[s.Length - 1] : '0');
        }
        Console.WriteLine("   " + string.Concat(Enumerable.Range(0, WORLD_SIZE).Select(x => x.ToString().PadRight(5))));
        for (int y = WORLD_SIZE - 1; y >= 0; y--)
            Console.WriteLine(y.ToString().PadLeft(2) + " " + string.Join(" ", Enumerable.Range(0, WORLD_SIZE).Select(x => (ground[x, y] ?? "...") + " GTo*V@"[marks[x, y]])));

        foreach (string drawn in Engine.Gui) Console.WriteLine(drawn);
        foreach (GUIText text in Engine.Objects.Select(g => g.GetComponent<GUIText>()).Where(t => t != null))
            Console.WriteLine("Text \"" + text.text + "\" at (" + text.transform.position.x.ToString("0.00") + "," + text.transform.position.y.ToString("0.00") + ") alpha " + text.material.color.a.ToString("0.00"));
    }
}
