/*
 * Shows a progress fraction between 0 and 1 as a bar fill amount and as a truncated percentage.
 */
using UnityEngine;
using UnityEngine.UI;

public class ProgressIndicator : MonoBehaviour
{
    [SerializeField]
    private Text progressText;

    [SerializeField]
    private Image progressBar;


    public void UpdateProgress(float percentAmount)
    {
        // For example, 0.456 becomes 45.6 and is shown as "Progress: 45%", while the bar is filled
        // to 0.456.
        float amount = percentAmount * 100;

        progressText.text = $"Progress: {(int)amount}%";
        progressBar.fillAmount = percentAmount;
    }
}
