// Loads the World scene that the example builds and plays it through the stand-in's frames and keys.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class Play
{
    protected TileMap map;
    protected Character fox;

    protected Play()
    {
        // A fixed seed makes the starting darkness and the demon spawns repeat from run to run.
        Random.seed = 7;
        World.Register();
        Application.LoadLevel("World");
        Engine.Frame(); //loads and starts the scene
        // The first hero and enemy turns run in this frame.
        Engine.Frame(); //the first hero and enemy turns: the next come after 0.5 s and 1 s
        map = GameObject.Find("GameController").GetComponent<TileMap>();
        fox = GameObject.Find("Fox").GetComponent<Character>();
        // Each test sees only the messages its own steps print.
        Engine.Printed.Clear();
    }

    //Holds these keys for a number of frames
    protected static void Hold(int frames, params string[] keys)
    {
        Engine.Press(keys);
        for (int i = 0; i < frames; i++) Engine.Frame();
    }

    protected static IEnumerable<TileData> Lands()
    {
        return Engine.Objects.Select(g => g.GetComponent<TileData>()).Where(t => t != null);
    }

    protected static TileData Land(int x, int y)
    {
        // Tiles sit at whole-number positions equal to their coords, so exact comparison finds
        // them; First throws when no tile matches.
        return Lands().First(t => t.transform.position.x == x && t.transform.position.y == y);
    }

    //Through the tile's own ChangeHarmony
    protected static TileData Darken(int x, int y, int harmony)
    {
        // At harmony 0 the tile refuses lower values, so -3 brings it to 0 and the second call
        // sets harmony to exactly the given value.
        Land(x, y).ChangeHarmony(-3);
        Land(x, y).ChangeHarmony(harmony);
        return Land(x, y);
    }

    protected static int Count(string name) { return Engine.Objects.Count(g => g.name == name); }

    protected static GameObject[] Demons() { return GameObject.FindGameObjectsWithTag("Foe"); }

    //Spawns a demon through the game's own SpawnEnemy, then moves it onto this tile
    protected Foe Demon(int x, int y)
    {
        int before = Demons().Length;
        // SpawnEnemy can spawn nothing, since it uses only dark, unclaimed land and allows at most
        // six demons, so it is retried.
        for (int i = 0; i < 100 && Demons().Length == before; i++) map.SpawnEnemy();
        Foe demon = Demons().Last().GetComponent<Foe>();
        map.PlaceAt(demon, new[] { x, y });
        return demon;
    }
}
