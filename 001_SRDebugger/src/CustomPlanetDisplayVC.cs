/*
 * Displays a chosen world. Awake binds to the first PlanetModelVC found in the scene, replacing
 * any serialized one, and UpdateWorldView sets that model up and shows the world's name with its
 * UWP on the next line.
 */
using UnityEngine;
using com.torbelio.Traveller.DataModel;
using UnityEngine.UI;

public class CustomPlanetDisplayVC : MonoBehaviour
{

    [SerializeField] private RenderTexture _planetTexture;
    [SerializeField] private PlanetModelVC _planet;
    [SerializeField] private Text _worldInfo;

    public void Awake()
    {
        _planet = FindObjectsOfType<PlanetModelVC>()[0];
    }

    public void UpdateWorldView(World world)
    {
        _planet.Setup(world);
        _worldInfo.gameObject.SetActive(true);
        _worldInfo.text = world.Name;
        _worldInfo.text += "\n" + world.UWP;	 
    }

    private void Update()
    {
    }
}
