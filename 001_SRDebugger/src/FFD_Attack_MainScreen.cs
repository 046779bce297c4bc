/*
 * Runs the attack screen for a character. Setup stores the modifiers and the character and fills
 * the weapon sub-window with weapon groups. The unarmed group always comes first, then equipped
 * weapons sorted by name, then battle dress that carries weapon subcomponents. It then finds the
 * preselected weapon by Id and jumps the lists to it. UpdateChoice and MethodClicked pick the
 * weapon and mode that decide which attacks are listed. RollAttack stores one result per GUI row
 * in the shared results list, which MethodClicked clears. ManageAmmoUsage then either opens the
 * reload modal or deducts ammo and drops spent items.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using com.torbelio.Traveller;
using com.torbelio.Traveller.DataModel;
using com.torbelio.Traveller.DataModel.Equipment;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;
using _scripts;
using _scripts.character_sheet.modal_windows;
using _scripts.character_sheet.modal_windows.combat;
using _scripts.data_source.data_models;

public class FFD_Attack_MainScreen : MonoBehaviour
{
    public FFD_AttackWindow coreWindow;
    public FFD_Attack_Weapons weaponSubWindow;
    public FFD_Attack_Method methodSubWindow;
    public FFD_Attack_AttackDamage attackSubWindow;

    [HideInInspector] public DataManager dataManager;
    [HideInInspector] public CharacterDM character;

    private EquipmentDM selectedWeapon;
    private Action onAttack;
    public IEquipment weaponitem;
    public Toggle trackAmmo;

    public int actionModifier { get; private set; }
    public int aimModifier { get; private set; }

    /// <summary>
    /// Asks the Locator for the navigation manager on first access and caches it in _navManager for
    /// later calls.
    /// </summary>
    protected NavigationManager NavManager
    {
        get
        {
            if (_navManager == null)
            {
                _navManager = Locator.L.Request<ReqNavigationManager, NavigationManager>(
                    new ReqNavigationManager());
            }

            return _navManager;
        }
    }

    private NavigationManager _navManager;

    /// <summary>
    /// Call this before the other methods, since building the weapon groups reads character; the
    /// sub-weapon index of the preselected weapon ends up in _sectedWeaponIndex.
    /// </summary>
    public void Setup(int _actionModifier, int _aimModifier, EquipmentDM _selectedWeapon, IDataModel _dataModel)
    {
        actionModifier = _actionModifier;
        aimModifier = _aimModifier;
        selectedWeapon = _selectedWeapon;

        dataManager = _dataModel.DataManager;
        character = _dataModel.Character;

        weaponSubWindow.Init(GetAllWeaponGroups());

        _sectedWeaponIndex = SelectWeaponInList(_selectedWeapon);
    }

    /// <summary>
    /// Runs its steps in order: nothing happens with tracking off; it errors out with no weapon;
    /// Reload mode opens the modal and returns without consuming. Otherwise it consumes ammo from
    /// an IConsumer, drops a non-rechargeable ConsumableWeapon, and finally removes an emptied
    /// clip.
    /// </summary>
    public void ManageAmmoUsage()
    {
        if (!trackAmmo.isOn) return;

        Debug.Log("AMMO: UseAmmo?");

        if (weaponitem == null)
        {
            Debug.LogError("AMMO: No weapon?");
            return;
        }

        if (methodSubWindow.GetMode() == FFD_Attack_Method.AttackModes.Reload)
        {
            Debug.Log("AMMO: Reload!");

            Reload();
            return;
        }

        if (weaponitem is IConsumer consumable)
        {
            UseAmmo();
        }

        if (weaponitem is ConsumableWeapon consumableWeapon && !consumableWeapon.Rechargable)
        {
            character.DropEquipment(weaponitem);
        }

        RemoveClipIfEmpty();
    }

    /// <summary>
    /// The rounds used come from the weapon sub-window for the current mode. If fewer are loaded
    /// the amount is clamped to 0 rather than going negative: 10 loaded and 4 used leaves 6, while
    /// 3 loaded and 4 used leaves 0.
    /// </summary>
    private void UseAmmo()
    {
        IConsumer consumer = weaponitem as IConsumer;
        int ammoCount = weaponSubWindow.GetAmmoUsed(methodSubWindow.GetMode(), weaponitem);

        if (consumer.ConsumableLoaded == null)
        {
            Debug.LogError("ERROR: what ammo?");
            return;
        }

        if (consumer.ConsumableLoaded.CurrentAmount < ammoCount)
        {
            consumer.ConsumableLoaded.CurrentAmount = 0;
            Debug.LogError("ERROR: more ammo used than available!");
            return;
        }

        consumer.ConsumableLoaded.CurrentAmount -= ammoCount;
    }

    /// <summary>
    /// A loaded consumable at zero or below is removed from the raw character and also dropped
    /// through the character model.
    /// </summary>
    private void RemoveClipIfEmpty()
    {
        IConsumer consumer = weaponitem as IConsumer;

        if (consumer != null && weaponitem != null)
        {
            IConsumable ammo = consumer.ConsumableLoaded;

            if (ammo != null && ammo.CurrentAmount <= 0)
            {
                character.rawCharacter.removeEquipment(ammo);
                character.DropEquipment(ammo);
            }
        }
    }

    /// <summary>
    /// Opens the reload modal on top of this screen, wrapping weaponitem in an EquipmentDM;
    /// ReloadDone is passed as the callback the window receives.
    /// </summary>
    public void Reload()
    {
        NavManager.ShowModalWindow(ModalID.RELOAD,
            (ModalWindow wnd) =>
            {
                (wnd as ReloadWindow).Setup(EquipmentDM.Create(weaponitem), ReloadDone);
            }, ModalWindowMode.ON_TOP);
    }

    public void ReloadDone()
    {
        coreWindow.ReloadDone();
    }

    /// <summary>
    /// Polls once per frame until a ReloadWindow exists, then keeps polling until it is destroyed
    /// or deactivated.
    /// </summary>
    IEnumerator ReloadWindowWatchdog()
    {
        ReloadWindow watched = null;
        while (watched == null)
        {
            yield return null;
            watched = FindObjectOfType<ReloadWindow>();
        }

        while (watched != null && watched.gameObject.activeSelf)
        {
            yield return null;
        }

        Debug.Log("");
    }


    /// <summary>
    /// Group indices here must line up with the list passed to weaponSubWindow.Init, because
    /// SelectWeaponInList rebuilds this list and uses its indices for JumpTo.
    /// </summary>
    public List<IEquipment> GetAllWeaponGroups()
    {
        List<IEquipment> lst = new List<IEquipment>();

        lst.Add(BuildUnarmedWeapons(character.rawCharacter));

        lst.AddRange(character.rawCharacter.Equipped.Where(item => item is IWeapon).Select(item => item)
            .OrderBy(w => w.Name).ToList());

        List<IEquipment> BattleDress = new List<IEquipment>();

        BattleDress = character.rawCharacter.Equipped.Where(item => item is BattleDress).Select(item => item)
            .OrderBy(w => w.Name).ToList();

        for (int i = 0; i < BattleDress.Count; i++)
        {
            IUpgradable iu = null;
            if (BattleDress[i] is IUpgradable)
            {
                iu = (IUpgradable) BattleDress[i];
            }

            if (iu.WeaponSubcomponents.Any())
            {
                lst.Add(BattleDress[i]);
            }
        }

        return lst;
    }



    /// <summary>
    /// Starts from a clone of the shared natural attack and adds that attack as its first option.
    /// The character's own unarmed weapon becomes a second option only if its lowercased name lacks
    /// "unarm": "Claws" adds one, "Unarmed Strike" does not.
    /// </summary>
    public IWeapon BuildUnarmedWeapons(Character _character)
    {
        IWeapon unarmedWeapon = BlankRace.naturalAttack;
        IWeapon _unarmed = _character.Unarmed;

        // A copy of the shared BlankRace.naturalAttack, so each call starts from its own options.
        IWeapon unarmedUpgradable = unarmedWeapon.Clone();
        ((IUpgradable) unarmedUpgradable).AddOption(new UpgradeWeapon(unarmedWeapon.Clone(),
            new FixedPriceEquipmentOption(
                unarmedWeapon.Clone()))
        {
            UpgradeCategories = new List<string>() {"unarmed, natural"}
        });

        if (!_unarmed.Name.ToLowerInvariant().Contains("unarm"))
        {
            ((IUpgradable) unarmedUpgradable).AddOption(new UpgradeWeapon(_unarmed.Clone(),
                new FixedPriceEquipmentOption(
                    _unarmed.Clone()))
            {
                // A fresh Guid keeps this option's Id apart from the clone it was built from.
                Id = Guid.NewGuid(),
                UpgradeCategories = new List<string>() {"unarmed, natural"}
            });
        }

        return unarmedUpgradable;
    }


    /// <summary>
    /// Flattens an item depth-first: the item itself first if it is a weapon, then each name-sorted
    /// subcomponent followed by its own sub-weapons. Children sharing the parent's Id are skipped.
    /// The call at count 6, six levels down from a top-level call, throws.
    /// </summary>
    public List<IEquipment> GetAllSubWeapons(IUpgradable _item, int count = 0)
    {
        List<IEquipment> results = new List<IEquipment>();
        List<IEquipment> lst = new List<IEquipment>();

        lst = _item.WeaponSubcomponents.Select<IWeapon, IEquipment>(item => item)
            .OrderBy(w => w.Name).ToList();

        if (count > 5)
        {
            throw new Exception("Infinite Recurrsion in GetAllSubWeapons.  Please ensure IUpgradable isn't self referential.");
        }

        if (_item is IWeapon)
        {
            results.Add((IEquipment) _item);
        }

        for (int i = 0; i < lst.Count; i++)
        {
            if (_item.Id != lst[i].Id && lst[i] is IWeapon)
            {
                results.Add(lst[i]);
            }


            if (lst[i] is IUpgradable)
            {
                // One level deeper for each sibling alike, so only nesting counts toward the limit.
                List<IEquipment> subList = GetAllSubWeapons(lst[i] as IUpgradable, count + 1);

                for (int x = 0; x < subList.Count; x++)
                {
                    if (subList[x] is IWeapon && subList[x].Id != lst[i].Id)
                    {
                        results.Add(subList[x]);
                    }
                }
            }
        }

        Debug.Log("GetAllSubWeapons: " + results.Count);

        return results;
    }


    /// <summary>
    /// Holds the sub-weapon index that SelectWeaponInList returned during Setup.
    /// </summary>
    public int _sectedWeaponIndex;

     /// <summary>
     /// Returns the index within its group of the first sub-weapon whose Id matches, or 0 for null
     /// or no match. The group index only reaches the coroutine that jumps both lists.
     /// </summary>
     public int SelectWeaponInList(EquipmentDM _selectedWeapon)
     {
         if (_selectedWeapon == null) return 0;


         List<IEquipment> lst = GetAllWeaponGroups();

         for (int i = 0; i < lst.Count; i++)
         {
             Debug.Log("---  Group: " + lst[i].Name);

             List<IEquipment> subs = GetAllSubWeapons(lst[i] as IUpgradable);
             for (int j = 0; j < subs.Count; j++)
             {
                 IEquipment subWeapon = subs[j];

                 Debug.Log("      Wpn: " + subWeapon.Name);

                 if (subWeapon.Id.Equals(_selectedWeapon.rawData.Id ))
                 {
                     Debug.Log("IndexSet: " + i + " / " + j);

                     StartCoroutine(DelaySubWeaponClicks(i, j));
                     return j;
                 }
             }

         }

         return 0;
     }

     /// <summary>
     /// Both JumpTo calls run before the first yield, so they happen during the StartCoroutine call
     /// itself.
     /// </summary>
     public IEnumerator DelaySubWeaponClicks(int groupIndex, int subWeaponIndex)
     {
         weaponSubWindow.equipmentList.JumpTo(groupIndex);
         weaponSubWindow.subWeaponList.JumpTo(subWeaponIndex);

         yield return null;
     }

     public void UpdateChoice(IEquipment _item)
     {
        weaponitem = _item;
     }

    /// <summary>
    /// A null weapon lists unarmed attacks. Reload only empties the attack list and keeps earlier
    /// results. Any other mode reloads the list and clears results, so old row indices stop
    /// blocking new rolls.
    /// </summary>
    public void MethodClicked(FFD_Attack_Method.AttackModes _mode)
    {
        if (weaponitem == null)
        {
            Debug.Log("Unarmed options!");

            attackSubWindow.LoadAttacks(weaponitem, _mode);
            return;
        }

        if (_mode == FFD_Attack_Method.AttackModes.Reload)
        {
            Debug.Log("Reload options!");

            attackSubWindow.attackList.ClearData();
        }
        else
        {
            attackSubWindow.LoadAttacks(weaponitem, _mode);

            results.Clear();
        }
    }

    /// <summary>
    /// Holds at most one roll result per GUI row index; RollAttack adds to it, MethodClicked clears
    /// it, and DoUpdateView displays it.
    /// </summary>
    private List<AttackPanelVC.AttackResult> results = new List<AttackPanelVC.AttackResult>();

    /// <summary>
    /// A row that already has a result is ignored, so each row rolls once until the mode changes.
    /// The callback tags the effect with its row before storing it.
    /// </summary>
    public void RollAttack(int _index)
    {
        for (int i = 0; i < results.Count; i++)
        {
            if (results[i].guiIndex == _index) return;
        }

        coreWindow.RollAttack((effect) =>
        {
            effect.guiIndex = _index;
            results.Add(effect);

            DoUpdateView();
        });
    }

    /// <summary>
    /// Pushes the stored results to the attack panel and refreshes the ammo shown for the weapon.
    /// </summary>
    public void DoUpdateView()
    {
        attackSubWindow.UpdateResults(results);
        weaponSubWindow.UpdateAmmo();
    }
}
