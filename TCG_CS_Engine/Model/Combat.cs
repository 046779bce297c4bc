using System.Collections.Generic;

namespace com.torbelio.Traveller.DataModel
{
    // Radiation is what the app reads for lasers (CombatDamagePanelVC's Laser mode); a suit's rad rating is Armor.ProtectionRadiation.
    public enum DamageType { Kinetic, Energy, Laser, Radiation = Laser }
    public enum CombatStance { CStance_Stand, CStance_Crouch, CStance_LieProne }
    public enum CombatActions { DrawHolster, Reload, Aim, Step, OtherMinor, Prone, Attack, Equipment, Skill, OtherMajor }
    public enum RollType { Standard, Boon, Bane }

    /// <summary>The fight in progress: its rounds in order.</summary>
    public class Combat
    {
        public List<CombatRound> rounds { get; set; } = new List<CombatRound>();
    }

    public class CombatRound
    {
        public int number { get; set; } = 1;
        public int saved_aim { get; set; }
        public int action_modifier { get; set; }
        public Initiative initiative { get; set; }
        public CombatStance stance { get; set; }
        public List<CombatActions> selectedActions { get; set; } = new List<CombatActions>();
    }

    /// <summary>What a roll was made with: modifier, attribute and boon/bane.</summary>
    public class RollParam
    {
        public int totalModifier { get; set; }
        public Attribute attribute { get; set; }
        public RollType rollType { get; set; }
    }

    /// <summary>A roll's settings and its raw dice result; Effect adds the modifier.</summary>
    public class RollEffect
    {
        public RollEffect() { }
        public RollEffect(RollParam setting, int rawResult) { this.setting = setting; this.rawResult = rawResult; }
        public RollParam setting { get; set; }
        public int rawResult { get; set; }
        public int Effect => rawResult + (setting == null ? 0 : setting.totalModifier);
    }

    public class Initiative
    {
        public int tacticsValue { get; set; }
        public bool hastened { get; set; }
        public RollEffect roll { get; set; }
        public int Effect { get; set; }
        public bool usedOwnTacticsSkill { get; set; }
        public RollEffect ownTacticsRoll { get; set; }
        public int tacticsEffect { get; set; }
    }
}
