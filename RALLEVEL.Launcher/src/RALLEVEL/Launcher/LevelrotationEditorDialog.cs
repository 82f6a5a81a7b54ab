/*
 * Lets the user build a server level rotation. The left list shows every level found in the build,
 * grouped by game mode, and the right list mirrors the entries of a ServerLevelrotation that is
 * loaded when the form is shown. Adding, removing and populating levels keep the right list's item
 * positions aligned with levelrot.Levels, so an item index can be used to look up its ServerLevel.
 * Selecting a rotation entry loads its settings into the panel, and each text box writes its value
 * back to that level when it loses focus. Save writes the rotation only when it holds at least one
 * level, and closes the form after a successful save.
 */
using Ixvizo;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace RALLEVEL.Launcher
{
    public partial class LevelrotationEditorDialog : SkinnedForm
    {
        #region Fields

        /// <summary>
        /// Pending job that disables the settings panel after a rotation entry is deselected; it is
        /// kept so that a following selection can cancel it.
        /// </summary>
        private DelayedAction currentLevelDisableAction;
        /// <summary>
        /// Loaded in the Shown handler rather than the constructor, so it stays null until the form
        /// is first shown.
        /// </summary>
        private ServerLevelrotation levelrot;
        private readonly TextBox[] numberOnlyTextboxes;
        private readonly TextBox[] floatOnlyTextboxes;
        /// <summary>
        /// Index of the last selected item in c_lvAllLevels, or -1 when the last selection event
        /// was a deselect; c_btnAddLevel_Click reads the item through it.
        /// </summary>
        private int selectedAllMapIndex = -1;
        /// <summary>
        /// Index into both c_lvCurrentLevels.Items and levelrot.Levels; it relies on the two
        /// staying in the same order.
        /// </summary>
        private int selectedCurrentMapIndex = -1;
        /// <summary>
        /// Level the settings panel reads from and writes to; each Leave handler updates this
        /// object directly.
        /// </summary>
        private ServerLevel selectedCurrentLevel;

        #endregion

        #region Ctors & Dtors

        public LevelrotationEditorDialog()
        {
            InitializeComponent();

            // Built after InitializeComponent, because the text box fields are still null before
            // it runs.
            this.numberOnlyTextboxes = new TextBox[] {c_tbLevelFragLimit, c_tbLevelPreroundTime, c_tbLevelRespawnTime, c_tbLevelRoundLimit, c_tbLevelTimeLimit, 
                c_tbTeamTickets, c_tbPlayerTickets };
            this.floatOnlyTextboxes = new TextBox[] { c_tbLevelPPIncomeScale };

            foreach (var tb in numberOnlyTextboxes)
                tb.KeyPress += NumberOnlyTextBox_KeyPress;

            foreach (var tb in floatOnlyTextboxes)
                tb.KeyPress += FloatOnlyTextBox_KeyPress;

            Log.Trace("Pre-shown level rotation window initialization...");
            Log.Trace("Populating the game modes list...");
            // Groups are created first, keyed by gameMode.Key, so the lookup by name in the loop
            // below can find them.
            foreach (var gameMode in LevelHelpers.GetGameRules())
                c_lvAllLevels.Groups.Add(gameMode.Key, gameMode.Value);

            Log.Trace("Populating the levels list...");
            try
            {
                foreach (var map in LevelHelpers.GetLevels())
                {
                    string shortMapname = LevelHelpers.GetShortMapName(map.Key);
                    string mapGroupName = map.Value;

                    var item = c_lvAllLevels.Items.Add(shortMapname);
                    // The group is looked up by key; c_btnAddLevel_Click refuses an item that ends
                    // up without a group or header.
                    item.Group = c_lvAllLevels.Groups[mapGroupName];
                }
            }
            catch (Exception ex)
            {
                // A build without its Multiplayer levels folder leaves the list empty.
                Helpers.ShowError("Error reading the levels of your RALLEVEL build: {0}", "Launcher error", ex.Message);
                Log.LogException(ex);
            }

            Log.Trace("Pre-initialization done.");
        }

        #endregion
        #region Event handlers

        #region Form

        private void LevelrotationEditorDialog_Shown(object sender, EventArgs e)
        {
            try
            {
                Log.Trace("Initializing level rotation...");
                // If loading fails, the dialog shows an error and closes itself, so the rest of
                // this method and every later handler can assume levelrot is set.
                levelrot = ServerLevelrotation.Initialize();
                Log.Trace("Level rotation initialized successfully.");
            }
            catch (Exception ex)
            {
                Helpers.ShowError("Error initializing the level rotation file: {0}", "Launcher error", ex.Message);
                Log.LogException(ex);
                Close();
                return;
            }

            this.c_tbTargetFile.Text = ServerLevelrotation.FilePath;

            Log.Trace("Populating the current levels list...");
            // Items are added in the same order as levelrot.Levels, which sets up the index
            // alignment that the selection and remove handlers depend on.
            foreach (var level in levelrot.Levels)
                c_lvCurrentLevels.Items.Add(LevelHelpers.GetShortMapName(level.MapName));

            Log.Trace("Level rotation editor up and running.");
        }

        #endregion
        #region All levels

        private void c_lvAllLevels_ItemSelectionChanged(object sender, ListViewItemSelectionChangedEventArgs e)
        {
            // Add is enabled only while an item is selected; a deselect both disables it and
            // forgets the index.
            c_btnAddLevel.Enabled = e.IsSelected;

            if (e.IsSelected)
                selectedAllMapIndex = e.ItemIndex;
            else
                selectedAllMapIndex = -1;
        }

        private void c_lvAllLevels_Enter(object sender, EventArgs e)
        {
            // Re-entering the list reselects the last remembered item and re-enables Add, so the
            // selection comes back after focus moves away and returns.
            if (this.selectedAllMapIndex != -1)
            {
                c_lvAllLevels.Items[this.selectedAllMapIndex].Selected = true;
                this.c_btnAddLevel.Enabled = true;
            }
        }

        #endregion
        #region Current levels

        #region Map selection

        private void c_lvCurrentLevels_ItemSelectionChanged(object sender, ListViewItemSelectionChangedEventArgs e)
        {
            if (!e.IsSelected)
            {
                // When the selection moves from one entry to another, the ListView raises the
                // deselect for the old item before the select for the new one. Delaying the
                // disable lets the select branch cancel it, so the panel does not flicker off in
                // between. With no following selection, the panel is disabled once the delay
                // passes.
                currentLevelDisableAction = DelayedAction.Execute(25, () =>
                    {
                        this.c_btnRemoveLevel.Enabled = false;
                        this.c_lblMapSettings.Enabled = false;
                        this.c_pnlMapSettings.Enabled = false;
                    });
            }
            else
            {
                if (this.currentLevelDisableAction != null)
                    currentLevelDisableAction.Cancel();

                this.c_btnRemoveLevel.Enabled = true;
                this.c_lblMapSettings.Enabled = true;
                this.c_pnlMapSettings.Enabled = true;

                this.selectedCurrentMapIndex = e.ItemIndex;
                // selectedCurrentLevel must be assigned before the fields are filled. Setting
                // Checked below raises CheckedChanged, which writes into selectedCurrentLevel, so
                // an earlier order would copy the value into the previously selected level.
                this.selectedCurrentLevel = levelrot.Levels[this.selectedCurrentMapIndex];

                this.c_tbLevelTimeLimit.Text = selectedCurrentLevel.TimeLimit.ToString();
                this.c_tbLevelFragLimit.Text = selectedCurrentLevel.FragLimit.ToString();
                this.c_tbLevelPPIncomeScale.Text = Helpers.SingleToString(selectedCurrentLevel.PPIncomeScale);
                this.c_tbLevelPreroundTime.Text = selectedCurrentLevel.PreroundTime.ToString();
                this.c_tbLevelRespawnTime.Text = selectedCurrentLevel.RespawnTime.ToString();
                this.c_tbLevelRoundLimit.Text = selectedCurrentLevel.RoundLimit.ToString();
                this.c_tbTeamTickets.Text = selectedCurrentLevel.TeamTickets.ToString();
                this.c_tbPlayerTickets.Text = selectedCurrentLevel.PlayerTickets.ToString();
                this.c_cbForceSideOnlyVehicles.Checked = selectedCurrentLevel.ForceSideSpecificVehicles;
            }
        }

        private void c_lvCurrentLevels_Enter(object sender, EventArgs e)
        {
            // The bounds check covers an index left over from before a removal, when the list may
            // now hold fewer items.
            if (this.selectedCurrentMapIndex >= 0 && this.selectedCurrentMapIndex < c_lvCurrentLevels.Items.Count)
            {
                c_lvCurrentLevels.Items[this.selectedCurrentMapIndex].Selected = true;
                this.c_btnRemoveLevel.Enabled = true;
                this.c_lblMapSettings.Enabled = true;
                this.c_pnlMapSettings.Enabled = true;
            }
         }

        #endregion
        #region Add/remove levels

        private void c_btnAddLevel_Click(object sender, EventArgs e)
        {
            var selectedItem = this.c_lvAllLevels.Items[this.selectedAllMapIndex];
            string shortMapName = selectedItem.Text;

            if (selectedItem.Group == null || selectedItem.Group.Header == null)
            {
                Helpers.ShowError("Invalid map '{0}' selected, unable to add it to the level rotation.", "Launcher error", shortMapName);
                return;
            }

            // The game mode stored in the new level is the group's display header, not its key.
            // The short list name is turned back into a full map name for the ServerLevel.
            var gameMode = selectedItem.Group.Header;

            // Appending to levelrot.Levels and to the list together keeps both at the same
            // positions.
            levelrot.Levels.Add(new ServerLevel(LevelHelpers.GetFullMapName(shortMapName), gameMode));

            var addItem = this.c_lvCurrentLevels.Items.Add(shortMapName);

            this.c_lvCurrentLevels.Refresh();
            // Focusing the list first makes the selection below show as active. Selecting the new
            // item raises ItemSelectionChanged, which loads its settings into the panel.
            this.c_lvCurrentLevels.Select();

            addItem.Selected = true;
            addItem.Focused = true;
        }

        private void c_btnRemoveLevel_Click(object sender, EventArgs e)
        {
            this.c_btnRemoveLevel.Enabled = false;

            // The level is removed by reference from the rotation and by index from the list. Both
            // refer to the same entry because their positions match.
            levelrot.Levels.Remove(this.selectedCurrentLevel);
            this.c_lvCurrentLevels.Items.RemoveAt(this.selectedCurrentMapIndex);

            this.c_lvCurrentLevels.Refresh();

            // Both selection fields are cleared so that c_lvCurrentLevels_Enter does not reselect
            // a stale index and the Leave handlers that check for null skip writing.
            this.selectedCurrentMapIndex = -1;
            this.selectedCurrentLevel = null;

            this.c_lvAllLevels.Select();
        }

        #endregion
        #region Save/Cancel

        private void c_btnSave_Click(object sender, EventArgs e)
        {
            // An empty rotation is refused and the dialog stays open.
            if (!levelrot.Any())
            {
                MessageBox.Show("There are no levels in the level rotation. Please add at least one level.", "Error", 
                    MessageBoxButtons.OK, MessageBoxIcon.Hand);

                return;
            }

            try
            {
                Log.Trace("Saving the level rotation file...");
                levelrot.Save();
                Log.Trace("The level rotation file has been saved successfully.");

            }
            catch(Exception ex)
            {
                Log.Warn("Error saving the level rotation file.");
                Log.LogException(ex);
                ex.NotifyUser();

                // On a save failure the dialog stays open with the edits kept, so the user can
                // retry or cancel.
                return;
            }

            Close();
        }

        private void c_btnCancel_Click(object sender, EventArgs e)
        {
            Close();
        }

        #endregion
        #region Map settings

        private void c_tbLevelTimeLimit_Leave(object sender, EventArgs e)
        {
            if (selectedCurrentLevel == null)
                return;

            // Empty text is stored as 0. The key filter lets only digits and control characters
            // through by typing, but pasted text or a value beyond Int32 range can still arrive;
            // such text leaves the value as it was.
            selectedCurrentLevel.TimeLimit = String.IsNullOrEmpty(c_tbLevelTimeLimit.Text) ? 0 : Int32.TryParse(c_tbLevelTimeLimit.Text, out var timeLimit) ? timeLimit : selectedCurrentLevel.TimeLimit;
        }

        private void c_tbLevelFragLimit_Leave(object sender, EventArgs e)
        {
            // Each setting is committed only when focus leaves its box, not on every keystroke;
            // the same parse rules as the time limit apply here.
            selectedCurrentLevel.FragLimit = String.IsNullOrEmpty(c_tbLevelFragLimit.Text) ? 0 : Int32.TryParse(c_tbLevelFragLimit.Text, out var fragLimit) ? fragLimit : selectedCurrentLevel.FragLimit;
        }

        private void c_tbLevelRespawnTime_Leave(object sender, EventArgs e)
        {
            selectedCurrentLevel.RespawnTime = String.IsNullOrEmpty(c_tbLevelRespawnTime.Text) ? 0 : Int32.TryParse(c_tbLevelRespawnTime.Text, out var respawnTime) ? respawnTime : selectedCurrentLevel.RespawnTime;
        }

        private void c_tbLevelRoundLimit_Leave(object sender, EventArgs e)
        {
            selectedCurrentLevel.RoundLimit = String.IsNullOrEmpty(c_tbLevelRoundLimit.Text) ? 0 : Int32.TryParse(c_tbLevelRoundLimit.Text, out var roundLimit) ? roundLimit : selectedCurrentLevel.RoundLimit;
        }

        private void c_tbLevelPreroundTime_Leave(object sender, EventArgs e)
        {
            selectedCurrentLevel.PreroundTime = String.IsNullOrEmpty(c_tbLevelPreroundTime.Text) ? 0 : Int32.TryParse(c_tbLevelPreroundTime.Text, out var preroundTime) ? preroundTime : selectedCurrentLevel.PreroundTime;
        }

        private void c_tbLevelPPIncomeScale_Leave(object sender, EventArgs e)
        {
            // The key filter accepts any number of dots, so text such as "1..5" passes the
            // keystroke check; such text leaves the value as it was, and empty text is stored as 0.
            selectedCurrentLevel.PPIncomeScale = String.IsNullOrEmpty(c_tbLevelPPIncomeScale.Text) ? 0f : Single.TryParse(c_tbLevelPPIncomeScale.Text, System.Globalization.NumberStyles.AllowDecimalPoint | System.Globalization.NumberStyles.AllowLeadingSign, System.Globalization.NumberFormatInfo.InvariantInfo, out var ppIncomeScale) ? ppIncomeScale : selectedCurrentLevel.PPIncomeScale;
        }

        private void c_tbTeamTickets_Leave(object sender, EventArgs e)
        {
            selectedCurrentLevel.TeamTickets = String.IsNullOrEmpty(c_tbTeamTickets.Text) ? 0 : Int32.TryParse(c_tbTeamTickets.Text, out var teamTickets) ? teamTickets : selectedCurrentLevel.TeamTickets;
        }

        private void c_tbPlayerTickets_Leave(object sender, EventArgs e)
        {
            selectedCurrentLevel.PlayerTickets = String.IsNullOrEmpty(c_tbPlayerTickets.Text) ? 0 : Int32.TryParse(c_tbPlayerTickets.Text, out var playerTickets) ? playerTickets : selectedCurrentLevel.PlayerTickets;
        }

        private void c_cbForceSideOnlyVehicles_CheckedChanged(object sender, EventArgs e)
        {
            // This handler also runs when the selection handler sets Checked programmatically; in
            // that case it writes back the value that was just loaded.
            this.selectedCurrentLevel.ForceSideSpecificVehicles = c_cbForceSideOnlyVehicles.Checked;
        }

        #endregion

        #endregion

        #region Dispose

        private void LevelrotationEditorDialog_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Every handler, including those wired by the designer, is detached on closing. Events
            // raised while the controls are torn down then no longer reach handlers that use
            // levelrot or selectedCurrentLevel.
            this.Shown -= LevelrotationEditorDialog_Shown;
            this.FormClosing -= LevelrotationEditorDialog_FormClosing;

            c_tbLevelTimeLimit.Leave -= c_tbLevelTimeLimit_Leave;
            c_tbLevelFragLimit.Leave -= c_tbLevelFragLimit_Leave;
            c_tbLevelRespawnTime.Leave -= c_tbLevelRespawnTime_Leave;
            c_tbLevelRoundLimit.Leave -= c_tbLevelRoundLimit_Leave;
            c_tbLevelPreroundTime.Leave -= c_tbLevelPreroundTime_Leave;
            c_tbLevelPPIncomeScale.Leave -= c_tbLevelPPIncomeScale_Leave;
            c_tbTeamTickets.Leave -= c_tbTeamTickets_Leave;
            c_tbPlayerTickets.Leave -= c_tbPlayerTickets_Leave;
            c_cbForceSideOnlyVehicles.CheckedChanged -= c_cbForceSideOnlyVehicles_CheckedChanged;

            c_lvAllLevels.ItemSelectionChanged -= c_lvAllLevels_ItemSelectionChanged;
            c_lvAllLevels.Enter -= c_lvAllLevels_Enter;

            c_lvCurrentLevels.ItemSelectionChanged -= c_lvCurrentLevels_ItemSelectionChanged;
            c_lvCurrentLevels.Enter -= c_lvCurrentLevels_Enter;

            c_btnAddLevel.Click -= c_btnAddLevel_Click;
            c_btnRemoveLevel.Click -= c_btnRemoveLevel_Click;
            c_btnSave.Click -= c_btnSave_Click;
            c_btnCancel.Click -= c_btnCancel_Click;

            foreach (var tb in numberOnlyTextboxes)
                tb.KeyPress -= NumberOnlyTextBox_KeyPress;

            foreach (var tb in floatOnlyTextboxes)
                tb.KeyPress -= FloatOnlyTextBox_KeyPress;
        }

        #endregion

        #region Textbox validation

        private static void NumberOnlyTextBox_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Marking the key as handled drops the character. Control characters pass, so
            // Backspace and clipboard shortcuts still work.
            if (!Char.IsDigit(e.KeyChar) && !Char.IsControl(e.KeyChar))
                e.Handled = true;
        }

        private static void FloatOnlyTextBox_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Same as the integer filter, but '.' is also allowed.
            if (!Char.IsDigit(e.KeyChar) && !Char.IsControl(e.KeyChar) && e.KeyChar != '.')
                e.Handled = true;
        }

        #endregion 
        #endregion
    }
}
