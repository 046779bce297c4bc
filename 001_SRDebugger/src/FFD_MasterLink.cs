/*
 * Publishes the most recently awakened instance through the static Instance field. This gives
 * other code reach to the store, selection, equipment list, graphics and states references, and it
 * hides the encyclopedia canvas at startup.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class FFD_MasterLink : MonoBehaviour
{
    public static FFD_MasterLink Instance;
    public Canvas encyclopediaCanvas;

    public StoreScreen storeScreen;
    public CharacterSheetSelectionScreen characterSheetSelectionScreen;
    public BaseEquipmentListVC baseEquipmentListVc;
    public GraphicsSettingsController graphicsSettingsController;
    
    [SerializeField] private CharacterStatesVC _statesPanel;
    
    private void Awake()
    {
        Instance = this;
        encyclopediaCanvas.gameObject.SetActive(false);
    }

    public void UpdateAllScreens()
    {
        _statesPanel.UpdateValues();
    }
}
