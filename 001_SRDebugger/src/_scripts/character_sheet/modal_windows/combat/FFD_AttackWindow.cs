using System;
using com.torbelio.Traveller.DataModel.Equipment;
using UnityEngine;
using UnityEngine.UI;

namespace _scripts.character_sheet.modal_windows.combat
{
    /// <summary>
    /// Attack window: its main screen lists the weapons and fire modes; each attack row is rolled
    /// here (attack and damage). Apply, enabled once every row has a result, spends the ammunition,
    /// saves and closes. The Setup callback runs when the window closes.
    /// </summary>
    public class FFD_AttackWindow : ModalWindowInstant
    {
        public FFD_Attack_MainScreen mainScreen;
        public Button applyButton;

        private IDataModel _dataModel;

        protected override void Awake()
        {
            base.Awake();
            _dataModel = Locator.L.Request<ReqSharedDataModel, IDataModel>(new ReqSharedDataModel());
            applyButton.onClick.AddListener(OnApplyBtn);
        }

        /// <summary>
        /// A null weapon opens on the first group, the unarmed attacks.
        /// </summary>
        public void Setup(int actionModifier, int aimModifier, EquipmentDM selectedWeapon, Action callbackOnClose)
        {
            _callbackOnClose = callbackOnClose;
            applyButton.interactable = false;
            mainScreen.Setup(actionModifier, aimModifier, selectedWeapon, _dataModel);
        }

        /// <summary>
        /// Rolls the chosen weapon (the character's unarmed attack when none) with the round's action
        /// modifier and aim; aim does not count in full auto, and a burst adds to the damage.
        /// </summary>
        public void RollAttack(Action<AttackPanelVC.AttackResult> onRolled)
        {
            var character = _dataModel.Character;
            IWeapon weapon = mainScreen.weaponitem as IWeapon ?? character.rawCharacter.Unarmed;
            var weaponDM = new WeaponDM(weapon);
            var mode = mainScreen.methodSubWindow.GetMode();

            int modifier = mainScreen.actionModifier + (mode == FFD_Attack_Method.AttackModes.Fullauto ? 0 : mainScreen.aimModifier);
            var result = new AttackPanelVC.AttackResult();
            result.attackRoll = AttackPanelVC.AttackRoll(character, weaponDM, AttackType.WEAPON, modifier);
            result.damageRoll = result.attackRoll >= AttackPanelVC.HitTarget
                ? AttackPanelVC.DamageRoll(character, weaponDM, result.attackRoll - AttackPanelVC.HitTarget, mode == FFD_Attack_Method.AttackModes.Burst)
                : 0;
            onRolled(result);
        }

        /// <summary>
        /// Called when the reload window closes: the modes and meters show the new load.
        /// </summary>
        public void ReloadDone()
        {
            mainScreen.DoUpdateView();
        }

        public void OnApplyBtn()
        {
            mainScreen.ManageAmmoUsage();
            _dataModel.Character.Save();
            CloseWindow();
        }
    }
}
