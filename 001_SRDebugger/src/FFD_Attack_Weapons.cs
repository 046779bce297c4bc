/*
 * Drives an attack screen's weapon pickers. Init fills the top scroll list with the given
 * equipment names. Update_mainDataList fills the second list with the chosen equipment's
 * sub-weapons, or with unarmed rows when nothing is chosen. Update_subDataList reports the chosen
 * item to the main screen and sets the four attack modes of its method window. UpdateAmmo repeats
 * that mode setup without changing the clicked mode, and GetAmmoUsed turns a mode into a round
 * count. The calls must run in that order, since each one indexes the list stored by the one
 * before it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using com.torbelio.Traveller.DataModel;
using com.torbelio.Traveller.DataModel.Equipment;



public class FFD_Attack_Weapons : MonoBehaviour
{
  public FFD_Attack_MainScreen mainScreen;
  public FFD_ShiftingScrollWindow equipmentList;
  public FFD_ShiftingScrollWindow subWeaponList;
  /// <summary>
  /// Counts the rows added for an empty hand: 1 for the plain "Unarmed" row, 2 when the character's
  /// own unarmed attack gets a second row; it is written only when no main equipment is chosen.
  /// </summary>
  public int unarmed_weapons = 1;

  /// <summary>
  /// The list given to Init, kept by reference; equipmentList.index picks from it, so its order
  /// must match the rows Init loaded.
  /// </summary>
  List<IEquipment> mainDataList;
  /// <summary>
  /// Everything GetAllSubWeapons returned for the chosen main equipment; subWeaponList.index is
  /// used directly as a position in this list.
  /// </summary>
  List<IEquipment> weaponDataList;

  /// <summary>
  /// Clears both scroll windows so no stale rows survive, then builds one single-column row per
  /// equipment name and loads them, starting at the main screen's stored selection index. The sub
  /// list stays empty until Update_mainDataList runs.
  /// </summary>
  public void Init(List<IEquipment> _mainEquipment)
  {
    mainDataList = _mainEquipment;
    Debug.Log("Loading Lists!");

    equipmentList.ClearData();
    subWeaponList.ClearData();

    List<FFD_ListControl.ListFormat> tempList = new List<FFD_ListControl.ListFormat>();
    //Get Equipment _____________________________________________________________________
    for (int i = 0; i < _mainEquipment.Count; i++)
    {
      FFD_ListControl.ListFormat temp = new FFD_ListControl.ListFormat();
      string t_name = _mainEquipment[i].Name;
      temp.items = new string[] { t_name };
      tempList.Add(temp);
    }
    equipmentList.LoadData(tempList, mainScreen._sectedWeaponIndex);
  }


  /// <summary>
  /// Rebuilds the sub-weapon list for the item now selected in the top list, then refreshes the
  /// attack modes, so a change of main selection ends with a matching mode window.
  /// </summary>
  public void Update_mainDataList()
  {
    subWeaponList.ClearData();
    IEquipment mainEquipment = null;
    Mathf.Min(equipmentList.data.Count - 1, equipmentList.index);


    List<IEquipment> tempDataList = new List<IEquipment>();
    // An index outside the loaded rows, such as -1 with nothing selected, leaves mainEquipment
    // null, which leads to the unarmed rows below.
    if (equipmentList.index >= 0 && equipmentList.index < equipmentList.data.Count)
    {
      mainEquipment = mainDataList[equipmentList.index];
    }

    // The 'as' cast gives null when the equipment is not IUpgradable, so GetAllSubWeapons is then
    // called with null.
    tempDataList = mainScreen.GetAllSubWeapons(mainEquipment as IUpgradable, 0);
    weaponDataList = tempDataList;

    List<FFD_ListControl.ListFormat> tempList = new List<FFD_ListControl.ListFormat>();
    //Add UNARMED ________________________________________________________________________
    if (mainEquipment == null)
    {
      FFD_ListControl.ListFormat temp = new FFD_ListControl.ListFormat();
      temp.items = new string[] { "Unarmed" };
      unarmed_weapons = 1;
      tempList.Add(temp);

      // The character's own unarmed attack gets a second row only when its name lacks "unarm" in
      // any letter case; e.g. "Unarmed Strike" adds nothing, while "Claws" adds a row.
      if (!mainScreen.character.rawCharacter.Unarmed.Name.ToLowerInvariant().Contains("unarm"))
      {
        temp = new FFD_ListControl.ListFormat();
        temp.items = new string[] { mainScreen.character.rawCharacter.Unarmed.Name };
        tempList.Add(temp);
        unarmed_weapons = 2;
      }
    }
    //Get Weapons ________________________________________________________________________
    else
    {
      for (int i = 0; i < tempDataList.Count; i++)
      {
        // Returned items that are not IWeapon get no row here.
        if (tempDataList[i] is IWeapon)
        {
          FFD_ListControl.ListFormat temp = new FFD_ListControl.ListFormat();
          string t_name = tempDataList[i].Name;
          temp.items = new string[] { t_name };
          tempList.Add(temp);
        }
      }
    }
    // The sub list starts at the same stored selection index that Init used for the top list.
    subWeaponList.LoadData(tempList, mainScreen._sectedWeaponIndex);

    // Called last so the method window reflects the row the sub list has just selected.
    Update_subDataList();
  }
  /// <summary>
  /// Looks up the selected sub item, reports it through UpdateChoice, then sets Reload, Single,
  /// Burst and Fullauto with SetMode and clicks a default mode. The type checks run in a fixed
  /// order and the first match returns: null, non-weapon, BattleDress, non-consumer, then the
  /// ranged cases. Every case without ammunition tracking enables only Single and clicks it.
  /// </summary>
  public void Update_subDataList()
  {
    Debug.Log("Update_subDataList index: " + subWeaponList.index);
    IEquipment subEquipment = null;
    // An out-of-range index yields null, which selects the no-weapon mode set below.
    if (subWeaponList.index >= 0 && subWeaponList.index < subWeaponList.data.Count)
    {
      subEquipment = weaponDataList[subWeaponList.index];
    }

    mainScreen.UpdateChoice(subEquipment);

    if (subEquipment == null)
    {
      mainScreen.methodSubWindow.SetMode(FFD_Attack_Method.AttackModes.Reload, false, 0, 0);
      mainScreen.methodSubWindow.SetMode(FFD_Attack_Method.AttackModes.Single, true, 1, 0);
      mainScreen.methodSubWindow.SetMode(FFD_Attack_Method.AttackModes.Burst, false, 0, 0);
      mainScreen.methodSubWindow.SetMode(FFD_Attack_Method.AttackModes.Fullauto, false, 0, 0);
      mainScreen.methodSubWindow.ClickMode(FFD_Attack_Method.AttackModes.Single.ToString());
      Debug.Log($"Update_subDataList: NOT WEAPON!");
      return;
    }
    //Non-Weapons _______________________________________________________________________
    else if (!(subEquipment is IWeapon))
    {
      mainScreen.methodSubWindow.SetMode(FFD_Attack_Method.AttackModes.Reload, false, 0, 0);
      mainScreen.methodSubWindow.SetMode(FFD_Attack_Method.AttackModes.Single, true, 1, 0);
      mainScreen.methodSubWindow.SetMode(FFD_Attack_Method.AttackModes.Burst, false, 0, 0);
      mainScreen.methodSubWindow.SetMode(FFD_Attack_Method.AttackModes.Fullauto, false, 0, 0);
      mainScreen.methodSubWindow.ClickMode(FFD_Attack_Method.AttackModes.Single.ToString());
      Debug.Log($"Update_subDataList: NOT WEAPON!");
      return;
    }
    //Battledress _______________________________________________________________________
    else if (subEquipment is BattleDress)
    {
      mainScreen.methodSubWindow.SetMode(FFD_Attack_Method.AttackModes.Reload, false, 0, 0);
      mainScreen.methodSubWindow.SetMode(FFD_Attack_Method.AttackModes.Single, true, 1, 0);
      mainScreen.methodSubWindow.SetMode(FFD_Attack_Method.AttackModes.Burst, false, 0, 0);
      mainScreen.methodSubWindow.SetMode(FFD_Attack_Method.AttackModes.Fullauto, false, 0, 0);
      mainScreen.methodSubWindow.ClickMode(FFD_Attack_Method.AttackModes.Single.ToString());
      Debug.Log($"Update_subDataList: NOT WEAPON!");
      return;
    }
    //Melee Weapons _____________________________________________________________________
    else if (!(subEquipment is IConsumer))
    {
      mainScreen.methodSubWindow.SetMode(FFD_Attack_Method.AttackModes.Reload, false, 1, 0);
      mainScreen.methodSubWindow.SetMode(FFD_Attack_Method.AttackModes.Single, true, 1, 0);
      mainScreen.methodSubWindow.SetMode(FFD_Attack_Method.AttackModes.Burst, false, 1, 0);
      mainScreen.methodSubWindow.SetMode(FFD_Attack_Method.AttackModes.Fullauto, false, 1, 0);
      mainScreen.methodSubWindow.ClickMode(FFD_Attack_Method.AttackModes.Single.ToString());
      Debug.Log($"Update_subDataList: Does not use AMMO!");
      return;
    }
    //Ranged Weapons ____________________________________________________________________
    else if (subEquipment is IMultishotRangedWeapon)
    {
      var weapon = (IMultishotRangedWeapon)subEquipment;
      //Lasers,Plasmas,Rockets,or unlimited ammo __________________________________________
      if (weapon.UnlimitedAmmunition || weapon.Capacity > 1000)
      {
        mainScreen.methodSubWindow.SetMode(FFD_Attack_Method.AttackModes.Reload, false, 0, 0);
        mainScreen.methodSubWindow.SetMode(FFD_Attack_Method.AttackModes.Single, true, 1, 0);
        mainScreen.methodSubWindow.SetMode(FFD_Attack_Method.AttackModes.Burst, false, 1, 0);
        mainScreen.methodSubWindow.SetMode(FFD_Attack_Method.AttackModes.Fullauto, false, 1, 0);
        mainScreen.methodSubWindow.ClickMode(FFD_Attack_Method.AttackModes.Single.ToString());
        Debug.Log($"Update_subDataList: UnlimitedAmmunition!");
        return;
      }
      //Empty Ammo Clips __________________________________________________________________
      else if (weapon.ConsumableLoaded == null || weapon.ConsumableLoaded.CurrentAmount < 1)
      {
        mainScreen.methodSubWindow.SetMode(FFD_Attack_Method.AttackModes.Reload, true, 0, 1);
        mainScreen.methodSubWindow.SetMode(FFD_Attack_Method.AttackModes.Single, false, 0, 0);
        mainScreen.methodSubWindow.SetMode(FFD_Attack_Method.AttackModes.Burst, false, 0, 0);
        mainScreen.methodSubWindow.SetMode(FFD_Attack_Method.AttackModes.Fullauto, false, 0, 0);
        mainScreen.methodSubWindow.ClickMode(FFD_Attack_Method.AttackModes.Reload.ToString());
        Debug.Log($"Update_subDataList: Empty Ammo!");
        return;
      }
      //Rifle,Pistol,MachinePistol,SMG,MachineGun, etc.____________________________________
      else if (subEquipment is IAutomaticWeapon)
      {
        // ConsumableLoaded is non-null here and holds at least one round, because the empty case
        // has already returned.
        IAutomaticWeapon autoWeapon = (IAutomaticWeapon)subEquipment;

        //Full Ammo Clips________________________________________________________________
        int ammoCount = autoWeapon.ConsumableLoaded.CurrentAmount;
        int maxAmmo = autoWeapon.ConsumableLoaded.MaxAmount;
        // preAmt is the loaded fraction, and each firing mode passes the negative fraction it
        // would spend, matching GetAmmoUsed (1, AutoRating and 3 × AutoRating rounds). Example: 15
        // of 30 rounds with AutoRating 4 gives preAmt 0.5, Single -0.033, Burst -0.133 and
        // Fullauto -0.4.
        float preAmt = (float)ammoCount / maxAmmo;
        float singleAmt = 1.0f / maxAmmo;
        float burstAmt = (float)autoWeapon.AutoRating / maxAmmo;
        float fullAmt = ((float)autoWeapon.AutoRating * 3.0f) / maxAmmo;
        // Reload passes +1 as its change, and it is the clicked default even when rounds remain.
        mainScreen.methodSubWindow.SetMode(FFD_Attack_Method.AttackModes.Reload, true, preAmt, 1);
        mainScreen.methodSubWindow.SetMode(FFD_Attack_Method.AttackModes.Single, true, preAmt, -singleAmt);
        mainScreen.methodSubWindow.SetMode(FFD_Attack_Method.AttackModes.Burst, true, preAmt, -burstAmt);
        mainScreen.methodSubWindow.SetMode(FFD_Attack_Method.AttackModes.Fullauto, true, preAmt, -fullAmt);
        mainScreen.methodSubWindow.ClickMode(FFD_Attack_Method.AttackModes.Reload.ToString());
        Debug.Log($"Update_subDataList: Autofire!");
        return;
      }
      //Shotgun, etc.______________________________________________________________________
      else if (subEquipment is IMultishotRangedWeapon)
      {

        // Non-automatic multishot weapons get the same Reload and Single values, with Burst and
        // Fullauto disabled. Example: 2 of 2 shells gives preAmt 1 and Single -0.5.
        int ammoCount = weapon.ConsumableLoaded.CurrentAmount;
        int maxAmmo = weapon.ConsumableLoaded.MaxAmount;
        float preAmt = (float)ammoCount / maxAmmo;
        float singleAmt = 1.0f / maxAmmo;
        mainScreen.methodSubWindow.SetMode(FFD_Attack_Method.AttackModes.Reload, true, preAmt, 1);
        mainScreen.methodSubWindow.SetMode(FFD_Attack_Method.AttackModes.Single, true, preAmt, -singleAmt);
        mainScreen.methodSubWindow.SetMode(FFD_Attack_Method.AttackModes.Burst, false, 0, 0);
        mainScreen.methodSubWindow.SetMode(FFD_Attack_Method.AttackModes.Fullauto, false, 0, 0);
        mainScreen.methodSubWindow.ClickMode(FFD_Attack_Method.AttackModes.Reload.ToString());
        Debug.Log($"Update_subDataList: MultiShot!");
        return;
      }
      else
      {
        Debug.LogError("I don't know this weapon!!!  Add rules!!!");
        return;
      }
    }
  }

  /// <summary>
  /// Recomputes the mode settings for the current sub selection with the same type checks and
  /// numbers as Update_subDataList. It calls neither UpdateChoice nor ClickMode, so it refreshes
  /// the values without moving the clicked mode.
  /// </summary>
  public void UpdateAmmo()
  {
    Debug.Log("Update_Ammo: " + subWeaponList.index);
    //Don't update ammo if can't determine weapon used or is unarmed!
    IEquipment subEquipment = null;
    // Position 0 in the top list also counts as no weapon here, unlike in Update_subDataList, so
    // it gets the Single-only set whatever the sub selection is.
    if (equipmentList.index != 0 && subWeaponList.index >= 0 && subWeaponList.index < subWeaponList.data.Count)
    {
      subEquipment = weaponDataList[subWeaponList.index];
    }

    if (subEquipment == null)
    {
      mainScreen.methodSubWindow.SetMode(FFD_Attack_Method.AttackModes.Reload, false, 0, 0);
      mainScreen.methodSubWindow.SetMode(FFD_Attack_Method.AttackModes.Single, true, 1, 0);
      mainScreen.methodSubWindow.SetMode(FFD_Attack_Method.AttackModes.Burst, false, 0, 0);
      mainScreen.methodSubWindow.SetMode(FFD_Attack_Method.AttackModes.Fullauto, false, 0, 0);
      return;
    }
    //Non-Weapons _______________________________________________________________________
    else if (!(subEquipment is IWeapon))
    {
      mainScreen.methodSubWindow.SetMode(FFD_Attack_Method.AttackModes.Reload, false, 0, 0);
      mainScreen.methodSubWindow.SetMode(FFD_Attack_Method.AttackModes.Single, true, 1, 0);
      mainScreen.methodSubWindow.SetMode(FFD_Attack_Method.AttackModes.Burst, false, 0, 0);
      mainScreen.methodSubWindow.SetMode(FFD_Attack_Method.AttackModes.Fullauto, false, 0, 0);
      return;
    }
    //Battledress _______________________________________________________________________
    else if (subEquipment is BattleDress)
    {
      mainScreen.methodSubWindow.SetMode(FFD_Attack_Method.AttackModes.Reload, false, 0, 0);
      mainScreen.methodSubWindow.SetMode(FFD_Attack_Method.AttackModes.Single, true, 1, 0);
      mainScreen.methodSubWindow.SetMode(FFD_Attack_Method.AttackModes.Burst, false, 0, 0);
      mainScreen.methodSubWindow.SetMode(FFD_Attack_Method.AttackModes.Fullauto, false, 0, 0);
      return;
    }
    //Melee Weapons _____________________________________________________________________
    else if (!(subEquipment is IConsumer))
    {
      mainScreen.methodSubWindow.SetMode(FFD_Attack_Method.AttackModes.Reload, false, 1, 0);
      mainScreen.methodSubWindow.SetMode(FFD_Attack_Method.AttackModes.Single, true, 1, 0);
      mainScreen.methodSubWindow.SetMode(FFD_Attack_Method.AttackModes.Burst, false, 1, 0);
      mainScreen.methodSubWindow.SetMode(FFD_Attack_Method.AttackModes.Fullauto, false, 1, 0);
      return;
    }
    //Ranged Weapons ____________________________________________________________________
    else if (subEquipment is IMultishotRangedWeapon)
    {
      var weapon = (IMultishotRangedWeapon)subEquipment;
      //Lasers,Plasmas,Rockets,or unlimited ammo __________________________________________
      if (weapon.UnlimitedAmmunition || weapon.Capacity > 1000)
      {
        mainScreen.methodSubWindow.SetMode(FFD_Attack_Method.AttackModes.Reload, false, 0, 0);
        mainScreen.methodSubWindow.SetMode(FFD_Attack_Method.AttackModes.Single, true, 1, 0);
        mainScreen.methodSubWindow.SetMode(FFD_Attack_Method.AttackModes.Burst, false, 1, 0);
        mainScreen.methodSubWindow.SetMode(FFD_Attack_Method.AttackModes.Fullauto, false, 1, 0);
        return;
      }
      //Empty Ammo Clips __________________________________________________________________
      else if (weapon.ConsumableLoaded == null || weapon.ConsumableLoaded.CurrentAmount < 1)
      {
        mainScreen.methodSubWindow.SetMode(FFD_Attack_Method.AttackModes.Reload, true, 0, 1);
        mainScreen.methodSubWindow.SetMode(FFD_Attack_Method.AttackModes.Single, false, 0, 0);
        mainScreen.methodSubWindow.SetMode(FFD_Attack_Method.AttackModes.Burst, false, 0, 0);
        mainScreen.methodSubWindow.SetMode(FFD_Attack_Method.AttackModes.Fullauto, false, 0, 0);
        return;
      }
      //Rifle,Pistol,MachinePistol,SMG,MachineGun, etc.____________________________________
      else if (subEquipment is IAutomaticWeapon)
      {
        IAutomaticWeapon autoWeapon = (IAutomaticWeapon)subEquipment;

        //Full Ammo Clips________________________________________________________________
        int ammoCount = autoWeapon.ConsumableLoaded.CurrentAmount;
        int maxAmmo = autoWeapon.ConsumableLoaded.MaxAmount;
        // Same fractions as in Update_subDataList; e.g. 29 of 30 rounds left after one Single shot
        // gives preAmt of about 0.967.
        float preAmt = (float)ammoCount / maxAmmo;
        float singleAmt = 1.0f / maxAmmo;
        float burstAmt = (float)autoWeapon.AutoRating / maxAmmo;
        float fullAmt = ((float)autoWeapon.AutoRating * 3.0f) / maxAmmo;
        mainScreen.methodSubWindow.SetMode(FFD_Attack_Method.AttackModes.Reload, true, preAmt, 1);
        mainScreen.methodSubWindow.SetMode(FFD_Attack_Method.AttackModes.Single, true, preAmt, -singleAmt);
        mainScreen.methodSubWindow.SetMode(FFD_Attack_Method.AttackModes.Burst, true, preAmt, -burstAmt);
        mainScreen.methodSubWindow.SetMode(FFD_Attack_Method.AttackModes.Fullauto, true, preAmt, -fullAmt);
        return;
      }
      //Shotgun, etc.______________________________________________________________________
      else if (subEquipment is IMultishotRangedWeapon)
      {

        int ammoCount = weapon.ConsumableLoaded.CurrentAmount;
        int maxAmmo = weapon.ConsumableLoaded.MaxAmount;
        float preAmt = (float)ammoCount / maxAmmo;
        float singleAmt = 1.0f / maxAmmo;
        mainScreen.methodSubWindow.SetMode(FFD_Attack_Method.AttackModes.Reload, true, preAmt, 1);
        mainScreen.methodSubWindow.SetMode(FFD_Attack_Method.AttackModes.Single, true, preAmt, -singleAmt);
        mainScreen.methodSubWindow.SetMode(FFD_Attack_Method.AttackModes.Burst, false, 0, 0);
        mainScreen.methodSubWindow.SetMode(FFD_Attack_Method.AttackModes.Fullauto, false, 0, 0);
        return;
      }
      else
      {
        Debug.LogError("I don't know this weapon!!!  Add rules!!!");
        return;
      }

    }
  }

  /// <summary>
  /// Returns the whole rounds a mode spends, using the same classification as the mode setup.
  /// Reload, non-consumers, unlimited or over-1000-capacity weapons and empty weapons all cost 0.
  /// </summary>
  public int GetAmmoUsed(FFD_Attack_Method.AttackModes _mode, IEquipment _weapon)
  {
    //If reloading -->no ammo used!
    if (_mode == FFD_Attack_Method.AttackModes.Reload) { return 0; }
    if (!(_weapon is IConsumer)) { return 0; } //is immune to counting (IE: NOT a weapon!)
                                               //Ranged Weapons ____________________________________________________________________
    if (_weapon is IMultishotRangedWeapon)
    {
      var weapon = (IMultishotRangedWeapon)_weapon;
      //Lasers,Plasmas,Rockets,or unlimited ammo __________________________________________
      if (weapon.UnlimitedAmmunition || weapon.Capacity > 1000) { return 0; }
      //Empty Ammo Clips __________________________________________________________________
      else if (weapon.ConsumableLoaded == null || weapon.ConsumableLoaded.CurrentAmount < 1) { return 0; }
      //Rifle,Pistol,MachinePistol,SMG,MachineGun, etc.____________________________________
      else if (_weapon is IAutomaticWeapon)
      {
        IAutomaticWeapon autoWeapon = (IAutomaticWeapon)_weapon;
        int single = 1;
        // Example with AutoRating 4: Single spends 1 round, Burst 4 and Fullauto 12.
        int burst = autoWeapon.AutoRating;
        int full = autoWeapon.AutoRating * 3;
        if (_mode == FFD_Attack_Method.AttackModes.Single) { return single; }
        if (_mode == FFD_Attack_Method.AttackModes.Burst) { return burst; }
        if (_mode == FFD_Attack_Method.AttackModes.Fullauto) { return full; }
      }
      //Shotgun, etc.______________________________________________________________________
      else if (_weapon is IMultishotRangedWeapon)
      {
        // Non-automatic multishot weapons spend 1 round on Single and nothing in any other mode.
        int single = 1;
        if (_mode == FFD_Attack_Method.AttackModes.Single) { return single; }
        if (_mode == FFD_Attack_Method.AttackModes.Burst) { return 0; }
        return 0;
      }
    }

    // Reached by consumers that are not IMultishotRangedWeapon, and by automatic weapons given a
    // mode other than Single, Burst or Fullauto.
    return 0;
  }
}
