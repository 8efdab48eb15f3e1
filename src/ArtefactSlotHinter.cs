/*
 * Shows a text hint for the artefact held in one player slot once the mouse has hovered over the
 * slot long enough, and hides it when the mouse leaves. OnMouseOver calls Hint every frame while
 * hovering; Hint adds up hover time and, past the limit, shows the hint only if that artefact is
 * not already the one in the shared static hinted_id. OnMouseExit resets the timer and hinted_id
 * so the next hover can show it again.
 */
using UnityEngine;

public class ArtefactSlotHinter : MonoBehaviour {
    float over_counter;
    float over_counter_limit = 0.4f;

    /// <summary>
    /// Slot index used to look up this slot's artefact id in player_artefacts.
    /// </summary>
    public int id;
    public bool show_hint = true;

    void OnMouseOver() {
        Hint();
    }

    void Hint() {
        over_counter += Time.deltaTime;
        if(over_counter > over_counter_limit && show_hint) {
            // Comparing with hinted_id stops the same hint from being re-shown every frame while
            // the mouse stays over the slot; ids at or above artefact_hints_count get no hint.
            if(ArtefactsManager.hinted_id != ArtefactsManager.player_artefacts[id]
                && ArtefactsManager.player_artefacts[id] < BottleLogic.artefact_hints_count) {
                ArtefactsManager.hinted_id = ArtefactsManager.player_artefacts[id];
                ArtefactsManager.I.DialogueScript.ChangeHintStyle(ArtefactsManager.I.DialogueScript.HintStyleMedium);

                Vector3 position = ArtefactsManager.I.artefact_gos[ArtefactsManager.hinted_id].GetComponent<BottleLogic>().bottle.position;
                ArtefactsManager.I.DialogueScript.ShowHint(position, ArtefactsManager.I.DialogueScript.gt.artefact_hints[ArtefactsManager.player_artefacts[id]], 2f);
                ArtefactsManager.I.DialogueScript.FixSlotHint();
            }
        }
    }

    void OnMouseExit() {
        // Setting -1 means no artefact is hinted, so hovering any slot again passes the check in
        // Hint.
        ArtefactsManager.hinted_id = -1;
        over_counter = 0;
        ArtefactsManager.I.DialogueScript.HideHint(3f);
    }
}
