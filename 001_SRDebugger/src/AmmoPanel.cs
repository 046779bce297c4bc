using com.torbelio.Traveller.DataModel.Equipment;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One weapon part on the weapon management panel: its name, the ammunition loaded and the rounds
/// left of its capacity.
/// </summary>
public class AmmoPanel : MonoBehaviour
{
    [SerializeField] private Text _weaponName;
    [SerializeField] private Text _ammoName;
    [SerializeField] private Text _ammoCount;

    public void Setup(WeaponDM weapon)
    {
        _weaponName.text = weapon.Name;
        AmmoDM loaded = weapon.LoadedAmmo();
        _ammoName.text = loaded == null ? "Unloaded" : loaded.Name;
        // e.g. "12 / 30"; a weapon that takes no magazine shows no count.
        if (weapon.rawData is IMultishotRangedWeapon multishot && multishot.UnlimitedAmmunition)
            _ammoCount.text = "INFINITE";
        else
            _ammoCount.text = weapon.AmmoCapacity > 0 ? weapon.AmmoLeft + " / " + weapon.AmmoCapacity : "";
    }
}
