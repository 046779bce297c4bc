/*
 * Opens the psi roll panel for a talent or a power: a power rolls under its parent talent with
 * itself preselected, and any other skill, even a wrongly typed one after an error log, rolls as a
 * talent.
 */
using com.torbelio.DCS.UI;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(PsiRollPanelVC))]
public class PsiRollModalWindow : DraggableAttributeModalWindow {

     public void Setup(SkillDM talentOrPower)
     {

          PsiRollPanelVC panel = GetComponent<PsiRollPanelVC>();

          if(talentOrPower.type != SkillType.TALENT && talentOrPower.type != SkillType.POWER) {
               Log.Error("PsiRollModalWindow Setup() called with wrong type of skill");
          }

          if (talentOrPower.type == SkillType.POWER) {
               panel.Setup(talentOrPower.parent, powerToRoll: talentOrPower);
          } else {
               panel.Setup(talentToRoll: talentOrPower);
          }
     }
}
