using System;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

namespace RallaTra.Sdk.Core
{
  /// <summary>
  /// The modal consent window, built from api's settings. Agree records choice 1, disagree 2;
  /// closing the window records nothing.
  /// </summary>
  class ConsentDialog : Form
  {
    /// <summary>
    /// Null or empty gives the fallback colour. "#1565C0" has 6 digits, so opaque alpha is added,
    /// giving 0xFF1565C0. Any other length is taken as ARGB as it stands, so "#FFF" comes out fully
    /// transparent.
    /// </summary>
    static Color color(string html, Color unset)
    {
      if (string.IsNullOrEmpty(html)) return unset;
      string hex = html.TrimStart('#');
      uint argb = Convert.ToUInt32(hex, 16);
      if (hex.Length == 6) argb |= 0xFF000000;
      // unchecked because values of 0x80000000 and above do not fit in an int.
      return Color.FromArgb(unchecked((int)argb));
    }

    static Label text(string s, Color fore, float size)
    {
      // Width is capped at 420, and a height of 0 means no limit, so long text wraps.
      return new Label { Text = s, AutoSize = true, MaximumSize = new Size(420, 0), ForeColor = fore, Font = new Font(FontFamily.GenericSansSerif, size) };
    }

    static FlowLayoutPanel panel(FlowDirection direction)
    {
      return new FlowLayoutPanel { FlowDirection = direction, WrapContents = false, AutoSize = true, BackColor = Color.Transparent };
    }

    Button button(string label, int choice)
    {
      Button b = new Button { Text = label, AutoSize = true, BackColor = color(api.btn_color, SystemColors.Control) };
      // The choice is written before closing. Closing from the title bar skips this handler.
      b.Click += (s, e) => { api.choice = choice; Close(); };
      return b;
    }

    public ConsentDialog()
    {
      Text = api.app_name;
      FormBorderStyle = FormBorderStyle.FixedDialog;
      MaximizeBox = MinimizeBox = false;
      AutoSize = true;
      AutoSizeMode = AutoSizeMode.GrowAndShrink;
      BackColor = color(api.bg_color, SystemColors.Control);
      Color fore = color(api.txt_color, SystemColors.ControlText);
      // Right-to-left cultures mirror the whole layout.
      if (!string.IsNullOrEmpty(api.txt_culture) && CultureInfo.GetCultureInfo(api.txt_culture).TextInfo.IsRightToLeft)
      {
        RightToLeft = RightToLeft.Yes;
        RightToLeftLayout = true;
      }
      if (api.dlg_pos_type == api.dlg_pos_type_t.custom)
      {
        StartPosition = FormStartPosition.Manual;
        // Point takes left, then top, so the stored order is swapped here.
        Location = new Point((int)api.pos_left, (int)api.pos_top);
      }
      else
        StartPosition = FormStartPosition.CenterScreen;

      // classic: logo beside the texts, buttons side by side; compact: one column, buttons stacked.
      bool compact = api.dlg_flavour == api.dlg_flavour_t.compact;
      FlowLayoutPanel texts = panel(FlowDirection.TopDown);
      FlowLayoutPanel buttons = panel(compact ? FlowDirection.TopDown : FlowDirection.LeftToRight);
      FlowLayoutPanel all = panel(compact ? FlowDirection.TopDown : FlowDirection.LeftToRight);
      all.Padding = new Padding(12);
      if (!string.IsNullOrEmpty(api.logo_link))
        all.Controls.Add(new PictureBox { ImageLocation = api.logo_link, Size = new Size(96, 96), SizeMode = PictureBoxSizeMode.Zoom });
      all.Controls.Add(texts);

      texts.Controls.Add(text(api.app_name, color(api.app_name_color, fore), 14));
      texts.Controls.Add(text(api.benefit, fore, 11));
      texts.Controls.Add(text(api.benefit_txt, fore, 9));
      texts.Controls.Add(text(api.OptOutText, fore, 8));
      LinkLabel tos = new LinkLabel { Text = "Terms of Service", AutoSize = true, Enabled = !string.IsNullOrEmpty(api.tos_link) };
      tos.LinkClicked += (s, e) => Process.Start(api.tos_link);
      texts.Controls.Add(tos);
      // Only null falls back to the enum names "Agree" and "Disagree"; an empty label stays empty.
      buttons.Controls.Add(button(api.AgreeBtn ?? api.peer_txt_t.Agree.ToString(), 1));
      buttons.Controls.Add(button(api.DisagreeBtn ?? api.not_peer_txt_t.Disagree.ToString(), 2));
      texts.Controls.Add(buttons);
      Controls.Add(all);
    }
  }
}
