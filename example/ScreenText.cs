// The screen as text: the menu's user panel and open popup, or the match's HUD and popups, each with its visible
// texts (active in hierarchy) and the buttons that can be pressed; then the notifications.
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class ScreenText
{
    /// <summary>
    /// Reads BTMainUI.Instance and TankClient3.instance on every call, so both must exist. Sections
    /// always come in the same order: menu or popup, loading, match HUD, match popups, then
    /// notifications.
    /// </summary>
    public static string Build()
    {
        var sb = new StringBuilder();
        BTMainUI ui = BTMainUI.Instance;
        TankClient3 tc = TankClient3.instance;
        if (ui.CanvasObject.activeInHierarchy)
        {
            GameObject popup = ui.currentPopup;
            // A missing or destroyed popup counts as closed. While one is open, the menu's buttons
            // are left out, so only the popup's buttons are listed.
            bool open = popup && popup.activeInHierarchy;
            Panel(sb, "MENU", ui.CanvasObject.transform.Find("Main"), !open);
            if (open) Panel(sb, "popup " + popup.name, popup.transform, true);
        }
        if (tc.Loading.activeInHierarchy) sb.Append("== LOADING\n");
        if (tc.Ingame.activeInHierarchy && tc.myTank)
        {
            Vector3 pos = tc.myTank.transform.position;
            sb.AppendFormat("== MATCH | level {0} | exp {1:0}% | booster {2:0}% | ammo {3} | kills {4} | pos ({5:0.0}, {6:0.0})\n",
                tc.PlayerTankLevelText.text, tc.guageEXP.fillAmount * 100, tc.BoosterGuage.fillAmount * 100,
                tc.ammoClip.ammo.Count(a => a.activeInHierarchy), tc.myTank.killcount, pos.x, pos.z);
            sb.Append("   top:");
            // Hidden rows and rows with a hidden rank text are skipped. Each shown row prints as
            // rank, name and kills.
            foreach (UITopRank row in tc.TotalPlayerRankList.Where(r => r.isActiveAndEnabled && r.RankText.isActiveAndEnabled))
            {
                sb.Append(" | ").Append(row.RankText.text).Append(' ').Append(row.PlayerName.text).Append(' ').Append(row.KillCount.text);
            }
            sb.Append('\n');
            if (tc.NoticeText.isActiveAndEnabled && tc.NoticeText.text != "") sb.Append("   notice: ").Append(tc.NoticeText.text).Append('\n');
            Buttons(sb, tc.Ingame.transform);
        }
        if (tc.gameCanvas.activeInHierarchy)
        {
            foreach (BTCommonPopup popup in tc.gameCanvas.GetComponentsInChildren<BTCommonPopup>())
            {
                Panel(sb, popup.name, popup.transform, true);
            }
        }
        GameObject notes = GameObject.FindWithTag("AttachUI");
        // Notifications are written only when some graphic under the AttachUI object still has
        // text after tags are stripped. Their buttons are never listed.
        if (notes && notes.GetComponentsInChildren<Graphic>().Any(g => Text(g) != ""))
        {
            Panel(sb, "notifications", notes.transform, false);
        }
        return sb.ToString();
    }

    /// <summary>
    /// Joins names with slashes from the root down: a Play object under Main under Canvas gives
    /// Canvas/Main/Play.
    /// </summary>
    public static string Path(Transform t)
    {
        return t.parent == null ? t.name : Path(t.parent) + "/" + t.name;
    }

    static void Panel(StringBuilder sb, string title, Transform root, bool buttons)
    {
        sb.Append("== ").Append(title);
        // Only enabled graphics with text are included. Line breaks become spaces, so each panel
        // stays on one line.
        foreach (Graphic g in root.GetComponentsInChildren<Graphic>().Where(g => g.enabled && Text(g) != ""))
        {
            sb.Append(" | ").Append(g.name).Append(": ").Append(Text(g).Replace('\n', ' '));
        }
        sb.Append('\n');
        if (buttons) Buttons(sb, root);
    }

    static void Buttons(StringBuilder sb, Transform root)
    {
        sb.Append("   buttons:");
        // A behaviour counts as pressable if it is enabled and is either an interactable
        // Selectable or a pointer click or down handler. Distinct merges several handlers on one
        // object, and GroupBy merges objects that share a name, so three objects named Slot print
        // as "Slot x3".
        foreach (var group in root.GetComponentsInChildren<Behaviour>().Where(b => b.enabled && (b is Selectable s ? s.interactable
            : b is IPointerClickHandler || b is IPointerDownHandler)).Select(b => b.gameObject).Distinct().GroupBy(go => go.name))
        {
            sb.Append(' ').Append(group.Key);
            // A toggle's state is read from the first object of its group only.
            if (group.First().GetComponent<Toggle>() is Toggle toggle) sb.Append(toggle.isOn ? "(on)" : "(off)");
            if (group.Count() > 1) sb.Append(" x").Append(group.Count());
        }
        sb.Append('\n');
    }

    static string Text(Graphic g)
    {
        // Covers TextMeshPro and legacy Text; any other graphic yields an empty string. Rich-text
        // tags are removed, so "<b>Play</b>" becomes "Play".
        return Regex.Replace((g is TMP_Text tmp ? tmp.text : (g as Text)?.text) ?? "", "<[^>]*>", "");
    }
}
