/*
 * Exposes selected data of a wrapped World as read-only properties that read through to it on each
 * access.
 */
using UnityEngine;
using com.torbelio.Traveller;
using com.torbelio.Traveller.DataModel;

public class WorldDM {
    private World _world;
    public string Name => _world.Name;
    public string Description => _world.Description;
    public int TechLevel => _world.TechLevel;
    public int DiameterInKm => _world.DiameterInKm;
    public string PopulationInHex => _world.PopulationInHex;
    /// <summary>
    /// The law level is the only value converted, turned into text.
    /// </summary>
    public string LawLevel => _world.lawLevel.ToString();
    public float SufaceGravityInGs => _world.SufaceGravityInGs;

    public WorldDM(World world) {
        _world = world;
    }
}
