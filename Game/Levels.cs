// The levels' and prefabs' contents. No scene files exist: each builder creates only the objects
// the scripts look up, by the names they use, with the components and public field values they
// need. Art is blank placeholder textures named after what they show.
using UnityEngine;

public static class Levels
{
    static Texture2D[] Textures(params string[] names) => System.Array.ConvertAll(names, n => new Texture2D(n));

    /// <summary>Registers every level's builder by build index and name.</summary>
    public static void Register()
    {
        Engine.RegisterLevel(0, "start", Start);
        Engine.RegisterLevel(1, "empty_menu", EmptyMenu);
    }

    /// <summary>Level 0: the objects that live through every load.</summary>
    static void Start()
    {
        var handler = new GameObject("ConnectionHandler");
        handler.AddComponent<ConnectionHandler>();
        handler.AddComponent<NetworkLevelLoad>();
        var player = new GameObject("Player");
        player.AddComponent<PlayerInfo>();
        player.AddComponent<NetworkView>();
    }

    /// <summary>Level 1: the menu.</summary>
    static void EmptyMenu()
    {
        var menu = new GameObject("Menu").AddComponent<Menu>();
        menu.logo = new Texture2D("logo");
        menu.minionsImg = Textures("Scout", "Grunt", "Panzer", "Mage");
        menu.towersImg = Textures("Balanced Tower", "Fast Tower", "Long Range Tower", "Strong Tower");
    }
}
