/*
 * Sets up a planet view from a World. A null world or size "0" shows only the asteroid; anything
 * else shows a scaled globe with clouds. In both cases the sun gets a random yaw between -75 and
 * 75 degrees and a random intensity. Globe and cloud textures come from Resources folders and are
 * picked by hashing parts of the UWP, so a given UWP maps to one texture while the hash and folder
 * contents stay the same. The cloud tint is rerolled on each call.
 */
using UnityEngine;
using com.torbelio.Traveller.DataModel;

public class PlanetModelVC : MonoBehaviour
{
    [SerializeField] Light _sun;
    [SerializeField] Renderer _globe;
    [SerializeField] Renderer _clouds;
    [SerializeField] Renderer _asteroid;

    const string kPath = "world parts/planets/";

    public void Setup(World world)
    {
        if (world == null || world.size == "0")
            SetupAsteroid();
        else
            SetupPlanet(world);

        Vector3 sunRot = _sun.transform.localEulerAngles;
        sunRot.y = UnityEngine.Random.Range(-75f, 75f);
        _sun.transform.localEulerAngles = sunRot;
        _sun.GetComponent<Light>().intensity = UnityEngine.Random.Range(1.4f, 3.2f);
    }

    void SetupPlanet(World world)
    {
        _asteroid.gameObject.SetActive(false);
        _globe.gameObject.SetActive(true);
        _clouds.gameObject.SetActive(true);

        // Takes the square root of the km diameter over 32 and caps it at 48, so the diameter runs
        // 16 to 64 and the scale 0.8 to 3.2; e.g. 12800 km gives sqrt(400) = 20, diameter 36,
        // scale 1.8.
        float diameter = 16f + Mathf.Clamp(Mathf.Pow(world.DiameterInKm / 32f, 0.5f), 0f, 48f);
        _globe.transform.localScale = Vector3.one * (diameter / 20f);

        string path = kPath;
        // First match wins: water beats ice cap, ice cap beats desert or barren, and Earthworlds
        // is the default.
        if (world.containsClassification(World.WorldType.Water_World))
            path += "Waterworlds";
        else if (world.containsClassification(World.WorldType.Ice_Capped))
            path += "Iceworlds";
        else if (world.containsClassification(World.WorldType.Desert) || world.containsClassification(World.WorldType.Barren))
            path += "Desertworlds";
        else
            path += "Earthworlds";

        // Keyed on UWP characters 1 to 3 plus "w", so the UWP needs at least 4 characters.
        _globe.materials[0].mainTexture = DetermineTexture(world.UWP.Substring(1, 3) + "w", path);

        Color cloudColor = new Color(UnityEngine.Random.Range(.8f, 1), UnityEngine.Random.Range(.8f, 1), UnityEngine.Random.Range(.8f, 1));
        if (world.containsClassification(World.WorldType.Desert) || world.containsClassification(World.WorldType.Barren))
        {
            cloudColor.b *= UnityEngine.Random.Range(.25f, .5f);
            // Scaling the whole color also scales alpha, but alpha is replaced right after.
            cloudColor *= UnityEngine.Random.Range(.5f, .7f);
        }
        cloudColor.a = UnityEngine.Random.Range(.2f, .6f);

        // Copies the globe scale, so it must come after the globe is scaled above.
        _clouds.transform.localScale = _globe.transform.localScale;
        _clouds.materials[0].SetColor("_TintColor", cloudColor);
        // Keyed on the first five UWP characters plus "c", a different key from the globe's, so
        // the UWP needs at least 5 characters.
        _clouds.materials[0].mainTexture = DetermineTexture(world.UWP.Substring(0, 5) + "c", "world parts/planets/Clouds");
    }

    void SetupAsteroid()
    {
        _asteroid.gameObject.SetActive(true);
        _globe.gameObject.SetActive(false);
        _clouds.gameObject.SetActive(false);
    }

    Texture DetermineTexture(string uniqueId, string folderPath)
    {
        Texture[] options = Resources.LoadAll<Texture>(folderPath);
        // The absolute hash modulo the texture count picks an index; an empty folder makes the
        // modulo throw.
        int i = Mathf.Abs(uniqueId.GetHashCode()) % options.Length;
        return options[i];
    }
}
