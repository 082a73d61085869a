// Stand-in for the MaterialSkin UI library, which is not served here. A small working
// replacement written from LoginForm's calls: only the members it uses.
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using MaterialSkin.Controls;

namespace MaterialSkin
{
    public enum Primary { LightBlue500 = 0x03A9F4, LightBlue800 = 0x0277BD, LightBlue900 = 0x01579B }
    public enum Accent { LightBlue200 = 0x40C4FF }
    public enum TextShade { WHITE = 0xFFFFFF, BLACK = 0x212121 }

    public class ColorScheme
    {
        public Color PrimaryColor, DarkPrimaryColor, LightPrimaryColor, AccentColor, TextColor;

        public ColorScheme(Primary primary, Primary darkPrimary, Primary lightPrimary, Accent accent, TextShade textShade)
        {
            PrimaryColor = FromRgb((int)primary);
            DarkPrimaryColor = FromRgb((int)darkPrimary);
            LightPrimaryColor = FromRgb((int)lightPrimary);
            AccentColor = FromRgb((int)accent);
            TextColor = FromRgb((int)textShade);
        }

        private static Color FromRgb(int rgb) => Color.FromArgb(255, Color.FromArgb(rgb));
    }

    /// <summary>Applies one theme and colour scheme to every form it manages, when set and when a form loads.</summary>
    public class MaterialSkinManager
    {
        public enum Themes { LIGHT, DARK }

        public static MaterialSkinManager Instance { get; } = new MaterialSkinManager();

        private readonly List<Form> forms = new List<Form>();
        private Themes theme = Themes.LIGHT;
        private ColorScheme colorScheme;

        public Themes Theme { get => theme; set { theme = value; ApplyAll(); } }
        public ColorScheme ColorScheme { get => colorScheme; set { colorScheme = value; ApplyAll(); } }

        public void AddFormToManage(Form form)
        {
            forms.Add(form);
            form.Load += (s, e) => Apply(form);
            form.FormClosed += (s, e) => forms.Remove(form);
            Apply(form);
        }

        private void ApplyAll() => forms.ForEach(Apply);

        private void Apply(Control control)
        {
            Color background = theme == Themes.LIGHT ? Color.White : Color.FromArgb(51, 51, 51);
            Color text = theme == Themes.LIGHT ? Color.FromArgb(33, 33, 33) : Color.White;
            if (control is Form || control is MaterialTextBox2) control.BackColor = background;
            if (control is MaterialLabel || control is MaterialTextBox2) control.ForeColor = text;
            if (control is MaterialButton button && colorScheme != null)
            {
                button.FlatStyle = FlatStyle.Flat;
                bool contained = button.Type == MaterialButton.MaterialButtonType.Contained;
                button.BackColor = contained ? colorScheme.PrimaryColor : background;
                button.ForeColor = contained ? colorScheme.TextColor : colorScheme.PrimaryColor;
                button.FlatAppearance.BorderColor = colorScheme.PrimaryColor;
            }
            foreach (Control child in control.Controls) Apply(child);
        }
    }
}

namespace MaterialSkin.Controls
{
    /// <summary>
    /// A plain Form in this stub, unlike MaterialSkin's MaterialForm, which draws its own
    /// borderless window with a coloured title bar.
    /// </summary>
    public class MaterialForm : Form { }

    public class MaterialLabel : Label
    {
        public MaterialLabel() { AutoSize = true; }
    }

    public class MaterialButton : Button
    {
        public enum MaterialButtonType { Text, Outlined, Contained }

        public MaterialButtonType Type { get; set; } = MaterialButtonType.Contained;
    }

    /// <summary>A text field with its hint shown above the box.</summary>
    public class MaterialTextBox2 : Panel
    {
        private readonly Label hint = new Label { Dock = DockStyle.Top, Height = 16 };
        private readonly TextBox box = new TextBox { Dock = DockStyle.Top };

        public MaterialTextBox2()
        {
            Height = 44;
            Controls.Add(box);
            Controls.Add(hint);
            box.TextChanged += (s, e) => OnTextChanged(e);
            box.GotFocus += (s, e) => OnGotFocus(e);
        }

        public string Hint { get => hint.Text; set => hint.Text = value; }
        public override string Text { get => box.Text; set => box.Text = value; }
        public bool UseSystemPasswordChar { get => box.UseSystemPasswordChar; set => box.UseSystemPasswordChar = value; }
        public void SelectAll() => box.SelectAll();
    }

    public static class FlexibleMaterialForm
    {
        public enum ButtonsPosition { Fill, Left, Right, Center }
    }

    public static class MaterialMessageBox
    {
        /// <summary>A modal box; the rich-text flag and the buttons' position are not drawn differently.</summary>
        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon,
            bool useRichTextBox, FlexibleMaterialForm.ButtonsPosition buttonsPosition)
            => MessageBox.Show(text, caption, buttons, icon);
    }
}
