/*
 * Builds ASP.NET form fields into a parent control and prints exception messages as literal text.
 * Each Add method appends its title markup, then the input, then its closing markup to the parent
 * in that order. It returns the input so the caller can read its value later.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace GalvoRix
{
    /// <summary>Form helpers of the tool part and the error printer of both parts.</summary>
    class ArkUI
    {
        public static readonly ArkUI Instance = new ArkUI();

        public void AddJavaScript(Control control)
        {
            // The fields below call no script of their own, so there is none to write.
        }

        /// <summary>
        /// Enum names and labels are paired by index, so labels needs at least one entry per name.
        /// Only the name equal to selectedValue is checked: with names A, B and selectedValue "B"
        /// the second item is checked, and no match leaves none checked.
        /// </summary>
        public RadioButtonList AddRadioList(Control parent, string id, string selectedValue, string title, Type enumType, params string[] labels)
        {
            parent.Controls.Add(new LiteralControl(title + ":<br />"));
            RadioButtonList list = new RadioButtonList();
            list.ID = id;
            string[] names = Enum.GetNames(enumType);
            for (int i = 0; i < names.Length; i++)
            {
                ListItem item = new ListItem(labels[i], names[i]);
                item.Selected = names[i] == selectedValue;
                list.Items.Add(item);
            }
            parent.Controls.Add(list);
            parent.Controls.Add(new LiteralControl("<br />"));
            return list;
        }

        public TextBox AddParsedField(Control parent, string id, string title, string hint)
        {
            // The wrapper div's id is the box's id plus "_Div", e.g. ctlStaticText_Div. The hint,
            // when given, stays inside that div.
            parent.Controls.Add(new LiteralControl("<div id='" + id + "_Div'>" + title + ":<br />"));
            TextBox box = new TextBox();
            box.ID = id;
            box.TextMode = TextBoxMode.MultiLine;
            box.Rows = 10;
            box.Width = Unit.Percentage(100);
            parent.Controls.Add(box);
            // A null hint adds nothing, but an empty one still adds a line break.
            if (hint != null)
            {
                parent.Controls.Add(new LiteralControl("<br />" + hint));
            }
            parent.Controls.Add(new LiteralControl("</div>"));
            return box;
        }

        public void PrintException(Control control, Exception ex)
        {
            // Only the message is written, after whatever the control already holds.
            control.Controls.Add(new LiteralControl(ex.Message));
        }
    }
}
