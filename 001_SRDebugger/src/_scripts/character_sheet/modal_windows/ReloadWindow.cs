using System;
using System.Collections.Generic;
using System.Linq;
using _scripts.data_source.data_models;
using com.torbelio.Traveller.DataModel.Equipment;
using UnityEngine;

namespace _scripts.character_sheet.modal_windows
{
    /// <summary>
    /// Reload dialog for a weapon and the magazine-fed weapons fitted to it: lists every ammunition
    /// they take; an owned one is loaded into the first weapon it fits (the old load goes back to the
    /// inventory) and the window closes, one not owned can be bought. The Setup callback runs when
    /// the window closes.
    /// </summary>
    public class ReloadWindow : ModalWindowInstant
    {
        public EquipmentDM Managed { get; private set; }
        public AmmoDM Selected { get; private set; }
        public CharacterDM Owner => _dataModel.Character;
        public List<AmmoDM> Possibilities { get; private set; } = new List<AmmoDM>();

        [SerializeField] private ReloadPanel _panel;

        private IDataModel _dataModel;

        protected override void Awake()
        {
            base.Awake();
            _dataModel = Locator.L.Request<ReqSharedDataModel, IDataModel>(new ReqSharedDataModel());
        }

        public void Setup(EquipmentDM toReload, Action callbackOnClose)
        {
            Managed = toReload;
            Selected = null;
            _callbackOnClose = callbackOnClose;
            Possibilities = _dataModel.PrepareAmmunitionModels(Weapons());
            _panel.Refresh();
        }

        public void Select(AmmoDM ammo)
        {
            Selected = ammo;
            _panel.Refresh();
        }

        public void Load(AmmoDM ammo)
        {
            // The listed ammunition is a catalogue template; the carried magazine of that kind is loaded.
            var owned = Owner.Inventory(true).First(e => e is AmmoDM && e.IsTheSameTemplate(ammo)) as AmmoDM;
            foreach (var weapon in Weapons().Where(w => w.IsCompatible(owned)))
            {
                var previous = weapon.LoadedAmmo();
                // With a load in, the first LoadAmmo only unloads it.
                if (previous != null) weapon.LoadAmmo(owned);
                weapon.LoadAmmo(owned);
                Owner.DropEquipment(owned.rawData);
                if (previous != null) Owner.AddEquipment(previous);
                break;
            }
            CloseWindow();
        }

        public void Buy(AmmoDM ammo)
        {
            if (Owner.Cash < ammo.Cost)
            {
                _navigationManager.ShowModalWindow(ModalID.HINT,
                    (ModalWindow window) => (window as HintModalWindow).Setup(HintIcon.Yellow, "Not enough credits to purchase!"),
                    ModalWindowMode.ON_TOP);
                return;
            }
            Owner.SubtractCredits(ammo.Cost);
            Owner.AddEquipment(ammo);
            Selected = ammo;
            _panel.Refresh();
        }

        private List<WeaponDM> Weapons()
        {
            var weapons = new List<WeaponDM>();
            if (Managed is WeaponDM) weapons.Add(Managed as WeaponDM);
            weapons.AddRange(Managed.Subcomponents().Select(c => EquipmentDM.Create(c.rawData)).OfType<WeaponDM>());
            return weapons.Where(w => w.rawData is IMultishotRangedWeapon).ToList();
        }
    }
}
