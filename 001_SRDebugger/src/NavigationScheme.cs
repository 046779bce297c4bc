/*
 * Holds static lookups for navigation: which scene holds each screen, which screen sits above
 * another, and which prefab builds each modal. NavigationManager.GoTo compares SceneForTarget with
 * the loaded level name to choose between switching screens in place and loading a scene. GoUp
 * uses UpperScreenId for the back button, and SetupModal uses ModalForId. Unknown ids are logged
 * and return null rather than throwing.
 */
using UnityEngine;

/// <summary>
/// helper static class to get data of the navigation scheme
/// </summary>
public static class NavigationScheme
{
    /// <summary>
    /// NavigationManager loads and checks this scene with its own literal name rather than with
    /// this constant.
    /// </summary>
    public const string kLoadingScene = "Loading";

    const string kProfileManagementScene = "Profile";
    const string kCharacterSheetScene = "Sheet";
    const string kAvatarEditorScene = "AvatarEditor";

    /// <summary>
    /// Both the Login case and the fall-through return None for every id, so GoUp finds no upper
    /// screen and does not navigate.
    /// </summary>
    public static ScreenID UpperScreenId(ScreenID id)
    {
        switch (id)
        {
            case ScreenID.Login:
                return ScreenID.None;
        }

        return ScreenID.None;
    }

    /// <summary>
    /// A null result compares unequal to the loaded level name in GoTo, so the target is treated as
    /// being in another scene.
    /// </summary>
    public static string SceneForTarget(ScreenID id)
    {
        // Login and CharacterSelection share one scene, so moving between them switches screens
        // without loading a scene.
        if(id == ScreenID.Login || id == ScreenID.CharacterSelection)
        {
            return kProfileManagementScene;
        }
        if(id == ScreenID.Sheet)
        {
            return kCharacterSheetScene;
        }
        if(id == ScreenID.AvatarEditor)
        {
            return kAvatarEditorScene;
        }
        
        Log.Error("No scene for target: " + id);
        return null;
    }

    /// <summary>
    /// Each call instantiates a new copy of the prefab, so two calls give two windows. An id with
    /// no case returns null, which SetupModal logs before returning without showing anything.
    /// </summary>
    public static ModalWindow ModalForId(ModalID id)
    {
        switch (id)
        {
            case ModalID.ATTRIBUTES:
                return CreateModal("Attributes Modal Window");
            case ModalID.ATTRIB_DMG:
                return CreateModal("Attributes Damage Modal Window");
            case ModalID.BASIC_INFO:
                return CreateModal("Basic Info Modal Window");
            case ModalID.COMBAT_TAKE_DMG:
                return CreateModal("Combat Damage Modal Window");
            // ROLL_SKILL below loads this same prefab, so both ids produce the same window until
            // their setup actions differ.
            case ModalID.COMBAT_USE_SKILL:
                return CreateModal("Skill Roll Modal Window");
            case ModalID.CONFIRM:
                return CreateModal("Confirmation Modal Window");
            case ModalID.DESCRIPTION:
                return CreateModal("Description Modal Window");
            case ModalID.EDIT_CAREER:
                return CreateModal("Career Editor Modal Window");
            case ModalID.EDIT_CONTACTS:
                return CreateModal("Contact Editor Modal Window");
            case ModalID.EDIT_DATE:
                return CreateModal("Game Date Modal Window");
            case ModalID.FILE_BROWSE:
                return CreateModal("File Browser Modal Window");
            case ModalID.FINANCES:
                return CreateModal("Finances Modal Window");
            case ModalID.HEALING:
                return CreateModal("Healing Modal Window");
            case ModalID.HINT:
                return CreateModal("Hint Modal Window");
            case ModalID.ROLL_COMBAT_ATTACK:
                return CreateModal("AttackWindow FFD");
            case ModalID.ROLL_COMBAT_INITIATIVE:
                return CreateModal("Combat Initiative Roll Modal Window");
            case ModalID.ROLL_PSI:
                return CreateModal("Psionic Roll Modal Window");
            case ModalID.ROLL_SIMPLE:
                return CreateModal("Simple Roll Modal Window");
            case ModalID.ROLL_SKILL:
                return CreateModal("Skill Roll Modal Window");
            case ModalID.SELECT_IMAGE:
                return CreateModal("Image Selection Modal Window");
            case ModalID.SELECT_WORLD:
                return CreateModal("World Selection Modal Window");
            case ModalID.SHEET_MENU:
                return CreateModal("Sheet Menu Modal Window");
            case ModalID.SIMPLE:
                return CreateModal("Simple Modal Window");
            case ModalID.MANAGE_WEAPON:
                return CreateModal("ManageWeaponWindowFFD");
            case ModalID.RELOAD:
                return CreateModal("ReloadWindow");
            case ModalID.MANAGE_COMPUTER:
                return CreateModal("ManageComputerWindow");
            case ModalID.MANAGE_GENERAL:
                return CreateModal("ManageGenericWindow");
            case ModalID.MANAGE_BATTLEDRESS:
                return CreateModal("ManageBattledressWindow");
            case ModalID.MANAGE_CHOOSESKILL:
                return CreateModal("ManageSkillSelectionWindow");
            case ModalID.CUSTOM_SKILL:
                return CreateModal("CustomSkillEditWindow");
            case ModalID.ALERT:
                return CreateModal("AlertModalWindow");
        }

        Log.Error("Wrong Modal ID: " + id);
        return null;
    }

    /// <summary>
    /// Prefabs must sit in a Resources folder under prefabs/modal windows/ with exactly the names
    /// used above.
    /// </summary>
    public static ModalWindow CreateModal(string prefabName)
    {
        // A missing prefab makes Resources.Load return null, and Instantiate then throws instead
        // of returning null.
        GameObject gameObject = (GameObject) UnityEngine.Object.Instantiate(UnityEngine.Resources.Load("prefabs/modal windows/" + prefabName));
        // Activating the object makes its Awake run even if the prefab was saved inactive. That is
        // where the animated windows build their show and hide delegates, before Show is called.
        gameObject.SetActive(true);
        // If the prefab root has no ModalWindow component this returns null, and the instantiated
        // object stays in the scene.
        return gameObject.GetComponent<ModalWindow>();
    }
}
