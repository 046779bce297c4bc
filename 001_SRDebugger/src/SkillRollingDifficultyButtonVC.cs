using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Difficulty button whose enum value is the target number and whose enum name is the title.
/// </summary>
public class SkillRollingDifficultyButtonVC : MonoBehaviour {
  [SerializeField]
  private RollDifficulty _rollDifficulty;
  [SerializeField]
  private Text _difficultyText = null;  // should not be empty!

  public string Title { get { return _rollDifficulty.ToString().ToUpper(); } }
  public int Value { get { return (int)_rollDifficulty; } }

  private void OnEnable() {
    // Off (auto pass) shows X instead of its numeric value.
    if (_rollDifficulty == RollDifficulty.Off) {
      _difficultyText.text = "X";
    } else {
      _difficultyText.text = Value.ToString();
    }
  }
}
