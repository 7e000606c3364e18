// The World scene, built in code as Unity would load it from the scene file: the host's part, not the
// game's. Its art, sounds and skin are blank placeholders, empty objects named after their slot.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// Builds the World scene in code: Register makes Build the maker for "World", and the engine calls
/// it when a LoadLevel of that name is carried out at the end of a frame, so Register must come
/// first.
/// </summary>
public static class World
{
    public static void Register()
    {
        Engine.Scenes["World"] = Build;
    }

    public static GameObject[] Build()
    {
        // Prefabs live only in this dictionary and in the slots Fill sets, never in the returned
        // array, so Engine.Objects skips them and they get no messages until Instantiate clones
        // them.
        Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();

        //Prefabs: templates that enter the scene only when instantiated
        GameObject tile = Prefab(prefabs, "Tile", typeof(TileData), typeof(SpriteRenderer));
        // As a child of Tile, Structure is cloned along with every Tile clone, at the same offset.
        Prefab(prefabs, "Structure", typeof(StructureData), typeof(SpriteRenderer)).transform.parent = tile.transform;
        Prefab(prefabs, "GateSensor", typeof(Collider2D)).tag = "Gate";
        Prefab(prefabs, "popup", typeof(GUIText), typeof(PopUpTextMotion));
        Prefab(prefabs, "fx_melee", typeof(AttackHit), typeof(Collider2D), typeof(Die));
        Prefab(prefabs, "fx_fireball", typeof(AttackHit), typeof(Rigidbody2D), typeof(Collider2D), typeof(Die), typeof(SpriteRenderer))
            .GetComponent<SpriteRenderer>().sprite = new Sprite { name = "fireball" };
        Prefab(prefabs, "fx_charge_orb", typeof(AuraOrbCollision), typeof(Rigidbody2D), typeof(Collider2D), typeof(SpriteRenderer))
            .GetComponent<SpriteRenderer>().sprite = new Sprite { name = "orb" };
        foreach (string fx in new[] { "fx_evil", "fx_good", "fx_heal", "fx_seal", "fx_charge_up_aura", "fx_release_charge", "fx_die", "fx_silent_vanish" })
            Prefab(prefabs, fx, typeof(Die));
        GameObject foe = Prefab(prefabs, "Foe", typeof(Animator), typeof(SpriteRenderer), typeof(Collider2D), typeof(Foe));
        foe.tag = "Foe";
        // Fill looks prefabs up by field name in the dictionary, so it runs only after every
        // prefab is made; a prefab added later would leave its slot empty.
        Fill(foe.GetComponent<Foe>(), prefabs);

        //The scene's objects
        GameObject controller = new GameObject("GameController", typeof(TileMap), typeof(AudioSource));
        controller.tag = "GameController";
        TileMap map = controller.GetComponent<TileMap>();
        Fill(map, prefabs);
        // Set after Fill so that no blank from Fill replaces it; "demon" is the sprite name that
        // Program draws as V.
        map.gate = new Sprite { name = "demon" }; //the sprite that SpawnEnemy gives each demon
        // Reads the clip that Fill left in music_main, so this must follow Fill(map).
        controller.audio.clip = map.music_main;

        GameObject constants = new GameObject("ConstantsHolder", typeof(TilesetConstants));
        Fill(constants.GetComponent<TilesetConstants>(), prefabs);

        GameObject fox = new GameObject("Fox", typeof(Animator), typeof(AudioSource), typeof(Collider2D), typeof(SpriteRenderer), typeof(Character));
        fox.tag = "Player";
        Fill(fox.GetComponent<Character>(), prefabs);
        fox.GetComponent<SpriteRenderer>().sprite = new Sprite { name = "fox" };
        fox.audio.clip = new AudioClip { name = "sound_heal" };

        GameObject camera = new GameObject("Main Camera", typeof(Camera), typeof(LifeMeter));
        camera.tag = "MainCamera";
        // With a half view of 6.5, the tile edges x=-0.5 and x=12.5 map to viewport 0 and 1, so
        // the view covers the 13 tiles.
        camera.transform.position = new Vector3(6, 6, -10);
        Fill(camera.GetComponent<LifeMeter>(), prefabs);

        return new[] { controller, constants, fox, camera, new GameObject("DecorativeGateEffects") };
    }

    static GameObject Prefab(Dictionary<string, GameObject> prefabs, string name, params Type[] components)
    {
        return prefabs[name] = new GameObject(name, components);
    }

    //Sets a behaviour's prefab slots by name, and gives each of its art and sound slots a blank
    static void Fill(MonoBehaviour behaviour, Dictionary<string, GameObject> prefabs)
    {
        foreach (FieldInfo field in behaviour.GetType().GetFields())
        {
            // Only public fields are seen; a slot whose name matches a prefab gets that prefab or
            // its Transform, other asset-typed slots get a blank, and Component slots or unmatched
            // GameObject slots stay unset.
            if (prefabs.ContainsKey(field.Name) && field.FieldType == typeof(GameObject))
                field.SetValue(behaviour, prefabs[field.Name]);
            else if (prefabs.ContainsKey(field.Name) && field.FieldType == typeof(Transform))
                field.SetValue(behaviour, prefabs[field.Name].transform);
            else if (field.FieldType.IsSubclassOf(typeof(Object)) && !field.FieldType.IsSubclassOf(typeof(Component)) && field.FieldType != typeof(GameObject))
            {
                Object blank = (Object)Activator.CreateInstance(field.FieldType);
                // Because each blank is named after its slot, a sprite slot desert1 prints on the
                // map as "de1", and a sound slot prints its field name when played.
                blank.name = field.Name;
                field.SetValue(behaviour, blank);
            }
        }
    }
}
