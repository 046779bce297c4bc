/*
 * Each frame turns the assigned globe and clouds about this object's position at their own rate
 * and axis, and turns the ship orbit by fixed per-axis degrees; unassigned transforms are skipped.
 */
using UnityEngine;

public class PlanetRotatorVC : MonoBehaviour 
{
    public enum RotationAxis { X, Y, Z }
    [SerializeField] Transform _globe;
    [SerializeField] RotationAxis _globeAxis = RotationAxis.Y;
    [SerializeField] float _globeRevolutionsPerMinute = .56f; //solar day related to earth

    [SerializeField] Transform _clouds;
    [SerializeField] float _cloudsRevolutionsPerMinute = .66f; //solar day related to earth
    [SerializeField] RotationAxis _cloudsAxis;

    [SerializeField] Transform _shipOrbit;
    [SerializeField] float _shipSpeedX = 1.25f;
    [SerializeField] float _shipSpeedY = 1.25f;
    [SerializeField] float _shipSpeedZ = 1.25f;

    void Update()
    {
        if (_globe != null)
            OneFrameRotation(_globe, _globeRevolutionsPerMinute, _globeAxis);

        if (_clouds != null)
            OneFrameRotation(_clouds, _cloudsRevolutionsPerMinute, _cloudsAxis);

        if (_shipOrbit != null)
            _shipOrbit.Rotate(_shipSpeedX, _shipSpeedY, _shipSpeedZ);
    }

    void OneFrameRotation(Transform model, float rotationsPerMinute, RotationAxis inAxis)
    {
        // Rate times seconds times 3 degrees; e.g. 0.56 at 60 fps gives 0.56 * (1/60) * 3 = 0.028
        // degrees per frame.
        float deltaAngle = rotationsPerMinute * Time.deltaTime * 180f / 60f;
        // Axes come from this object, not the model, with Y as the default.
        Vector3 axis = transform.up;

        if (inAxis == RotationAxis.X)
            axis = transform.right;
        else if (inAxis == RotationAxis.Z)
            axis = transform.forward;

        model.RotateAround(transform.position, axis, deltaAngle);
    }
}
