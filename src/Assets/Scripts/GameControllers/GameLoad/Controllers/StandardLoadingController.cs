/*
 * Seeds the random generator from the clock, picks one row of the Tips table, and puts that tip's
 * localised, trimmed text in the hint label. On phone layouts the label's font size is set to 18.
 * Each depth recalculation raises the view's panel depth by 100.
 */
using System;
using UnityEngine;
using ELROREL;

public class StandardLoadingController : GameLoadController {
    private ELROREL.UILabel m_hintLabel;

    public StandardLoadingController() {
    }

    public override void dealloc() {
        m_hintLabel.release();
        base.dealloc();
    }

    public override void chooseRandomTip() {
        RandomNumbers.Seed((int)DateTime.Now.ToFileTime());
        SQLResult sQLResult = new SQLResult(Database.it().queryDatabase("SELECT tip FROM Tips"));
        // The row index is the random number modulo the row count, e.g. 17 with 5 rows picks row
        // 2.
        int num = RandomNumbers.NextNumber() % sQLResult.getRowCount();
        if (AssetManager.shouldUsePhoneUI()) {
            m_hintLabel.unityWidget.GetComponent<UILabel>().fontSize = 18;
        }
        m_hintLabel.text = Localisation.GetLocalisedString(sQLResult.stringForColumnIndex(num, 0)).Trim();
    }

    public override void recalculateDepthCallback(ref int currentDepth) {
        view.unityPanel.depth = view.unityPanel.depth + 100;
    }
}
