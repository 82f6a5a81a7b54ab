/*
 * Skins a Windows Forms window and its buttons from embedded image resources whose names are built
 * from the form's Name and each button's Name. When the form loads, SkinForm sets the window
 * background, then collects every Button in the control tree and passes them to SkinButtons, which
 * styles each one through SkinButton. Styled buttons get static mouse handlers that swap between
 * the "_bg" and "_bg_hover" images, using the base name kept in the button's Tag. Missing or
 * unloadable images are logged and that control keeps its default look. On closing, the handlers
 * recorded through skinnedButtons are detached.
 */
using Ixvizo;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;

namespace RALLEVEL.Launcher
{
    public partial class SkinnedForm : Form
    {
        /// <summary>
        /// Skinning waits for Load, so a derived form's constructor has already run and set the
        /// Name and buttons the resource names depend on.
        /// </summary>
        public SkinnedForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Every button passed to SkinButtons, skinned or not, so FormClosing can detach the hover
        /// handlers.
        /// </summary>
        private readonly List<Button> skinnedButtons = new List<Button>();

        protected void SkinForm()
        {
            // Batches the background and button changes into one layout pass, which
            // ResumeLayout(true) then performs.
            SuspendLayout();

            // Double buffering cuts flicker when a stretched background image is repainted.
            DoubleBuffered = true;

            var bgResourceName = Name + "_bg";
            Image bgImage = null;
            try
            {
                // GetObject gives null for an unknown name, and the cast throws if the resource is
                // not an Image; both cases are logged below.
                bgImage = (Image)Properties.Resources.ResourceManager.GetObject(bgResourceName);
            }
            catch (Exception ex)
            {
                Log.Warn("Skinning: unable to load the window background image with resource name '{0}', exception below.", bgResourceName);
                Log.LogException(ex);
            }

            // A missing window background is only logged; the buttons are still skinned.
            if (bgImage == null)
                Log.Error("Skinning: cannot find the window background image with resource name '{0}'.", bgResourceName);
            else BackgroundImage = bgImage;

            SkinButtons(_GetButtons(this));

            ResumeLayout(true);
        }

        protected void SkinButton(Button btn)
        {
            if (btn == null) throw new ArgumentNullException("btn");

            var btnResourceName_base = Name + "_" + btn.Name;
            // The tag keeps the base resource name so the static hover handlers can rebuild it.
            // For example, form "RALLEVEL_launcherform" and button "btn_openGame" give
            // "RALLEVEL_launcherform_btn_openGame", then "_bg" and "_bg_hover".
            btn.Tag = btnResourceName_base;
            // The tag is set before loading, so even a button that stays unskinned keeps its base
            // name.
            var btnResourceName = btnResourceName_base + "_bg";
            Image btnImage = null;
            try
            {
                btnImage = (Image)Properties.Resources.ResourceManager.GetObject(btnResourceName);
            }
            catch (Exception ex)
            {
                Log.Warn("Skinning: unable to load the button background image with resource name '{0}', exception below. The button will not be skinned.", btnResourceName);
                Log.LogException(ex);
                return;
            }

            if (btnImage == null)
                Log.Error("Skinning: cannot find the button background image with resource name '{0}'. The button will not be skinned.", btnResourceName);
            else
            {
                // Transparent colours with a flat, borderless style leave only the image visible,
                // including while the mouse is over or pressing the button.
                btn.BackColor = Color.Transparent;
                btn.BackgroundImage = btnImage;
                btn.BackgroundImageLayout = ImageLayout.Stretch;
                btn.FlatStyle = FlatStyle.Flat;
                btn.FlatAppearance.BorderSize = 0;
                btn.FlatAppearance.MouseDownBackColor = Color.Transparent;
                btn.FlatAppearance.MouseOverBackColor = Color.Transparent;

                // Hover handlers are attached only when the normal image exists, so a button is
                // never left with just a hover image.
                btn.MouseEnter += SkinnedButton_MouseEnter;
                btn.MouseLeave += SkinnedButton_MouseLeave;
            }
        }

        protected void SkinButtons(IEnumerable<Button> buttons)
        {
            if (buttons == null) throw new ArgumentNullException("buttons");

            // The loop walks the whole accumulated list, so each call also reskins buttons
            // recorded by earlier calls.
            skinnedButtons.AddRange(buttons);

            foreach (var btn in skinnedButtons)
            {
                try
                {
                    // A failure on one button is logged and the loop moves on to the rest.
                    SkinButton(btn);
                }
                catch (Exception ex)
                {
                    Log.Warn("Skinning: error skinning button with name '{0}', exception below.", btn.Name);
                    Log.LogException(ex);
                }
            }
        }

        /// <summary>
        /// Static, so the handler depends only on the sender and its Tag; a tag of "X" loads
        /// "X_bg_hover".
        /// </summary>
        private static void SkinnedButton_MouseEnter(object sender, EventArgs e)
        {
            var btn = sender as Button;
            if (btn == null)
            {
                Log.Warn("Skinning: a non-button control was passed to the SkinnedButton_MouseEnter handler.");
                return;
            }

            if (btn.Tag == null)
            {
                Log.Warn("Skinning: a button with NULL tag was passed to the SkinnedButton_MouseEnter handler.");
                return;
            }

            var btnResourceName = btn.Tag.ToString() + "_bg_hover";
            Image btnImage = null;
            try
            {
                btnImage = (Image)Properties.Resources.ResourceManager.GetObject(btnResourceName);
            }
            catch (Exception ex)
            {
                Log.Warn("Skinning: unable to load the button hover background image with resource name '{0}', exception below.", btnResourceName);
                Log.LogException(ex);
                return;
            }

            if (btnImage == null)
                Log.Error("Skinning: cannot find button background image with resource name '{0}'.", btnResourceName);
            else _ReplaceBackgroundImage(btn, btnImage);
        }

        /// <summary>
        /// Restores the normal image; a tag of "X" loads "X_bg".
        /// </summary>
        private static void SkinnedButton_MouseLeave(object sender, EventArgs e)
        {
            var btn = sender as Button;
            if (btn == null)
            {
                Log.Warn("Skinning: a non-button control was passed to the SkinnedButton_MouseLeave handler.");
                return;
            }

            if (btn.Tag == null)
            {
                Log.Warn("Skinning: a button with NULL tag was passed to the SkinnedButton_MouseLeave handler.");
                return;
            }

            var btnResourceName = btn.Tag.ToString() + "_bg";
            Image btnImage = null;
            try
            {
                btnImage = (Image)Properties.Resources.ResourceManager.GetObject(btnResourceName);
            }
            catch (Exception ex)
            {
                Log.Warn("Skinning: unable to load the button background image with resource name '{0}', exception below.", btnResourceName);
                Log.LogException(ex);
                return;
            }

            if (btnImage == null)
                Log.Error("Skinning: cannot find the button background image with resource name '{0}'.", btnResourceName);
            else _ReplaceBackgroundImage(btn, btnImage);
        }

        /// <summary>
        /// Each image comes new from the resources, so the one it replaces is disposed.
        /// </summary>
        private static void _ReplaceBackgroundImage(Button btn, Image image)
        {
            // The new image is assigned before the old one is disposed, so the button never points
            // at a disposed image.
            var oldImage = btn.BackgroundImage;
            btn.BackgroundImage = image;
            if (oldImage != null)
                oldImage.Dispose();
        }

        private void SkinnedForm_Load(object sender, EventArgs e)
        {
            SkinForm();
        }

        private void SkinnedForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // The form's own handlers unhook themselves so no later event runs the skinning again.
            Load -= SkinnedForm_Load;
            FormClosing -= SkinnedForm_FormClosing;

            foreach (var skinnedButton in skinnedButtons)
            {
                // Removing a handler that was never attached, as on an unskinned button, does
                // nothing, so every recorded button can be handled alike.
                skinnedButton.MouseEnter -= SkinnedButton_MouseEnter;
                skinnedButton.MouseLeave -= SkinnedButton_MouseLeave;
            }
        }

        /// <summary>
        /// Depth-first search in Controls order; a Button is returned alone and its own children
        /// are not searched, so a form holding a panel with two buttons yields those two in panel
        /// order.
        /// </summary>
        private static IEnumerable<Button> _GetButtons(Control c)
        {
            var btn = c as Button;
            if (btn != null) return new[] { btn };

            var buttons = new List<Button>();

            foreach (Control child in c.Controls)
                buttons.AddRange(_GetButtons(child));

            return buttons.AsEnumerable();
        }
    }
}
