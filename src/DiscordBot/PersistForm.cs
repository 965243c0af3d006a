/*
 * Saves and restores a WinForms window's size, position and window state in the application's My
 * settings, using keys built from the form's Name plus "_Width", "_Height", "_Left", "_Top" and
 * "_WindowState". LoadSettings restores size, then position, then optionally state, and only after
 * that does SaveSettings write anything back. A stored value of -1 means nothing has been saved
 * yet, so a default is used. Each helper catches its own exceptions and shows a message box, so
 * one failing setting does not stop the others.
 */
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using System;
using System.Windows.Forms;

namespace DiscordBot;

public class PersistForm
{
    // Holds the reference to the Form that we're allowing to persist
    private Form _form;
    // Used as a check to ensure that we're only saving once we've loaded the settings
    private bool _bolIsLoaded;
    public Form Form
    {
        get
        {
            return this._form;
        }
        set
        {
            this._form = value;
        }
    }
    /// <summary>
    /// Saving stays disabled until LoadSettings runs, so the form's initial values cannot overwrite
    /// stored ones.
    /// </summary>
    public PersistForm(Form theForm)
    {
        this._bolIsLoaded = false;
        this._form = theForm;
    }
    /// <summary>
    /// Restores only the window state. It does not set the loaded flag, so SaveSettings stays
    /// inactive unless LoadSettings is also called.
    /// </summary>
    public void LoadStateSetting()
    {
        this._formStateLoad(this._form, false);
    }
    /// <summary>
    /// Size is loaded before position because the default centred position is worked out from the
    /// form's width and height. The window state is skipped by default, which leaves callers free
    /// to apply it later through LoadStateSetting.
    /// </summary>
    public void LoadSettings(bool skipStateLoad = true)
    {
        this._formSizeLoad(this._form, -1, -1);
        this._formPositionLoad(this._form, -1, -1, false);
        if (!skipStateLoad)
        {
            this._formStateLoad(this._form, false);
        }
        this._bolIsLoaded = true;
    }
    /// <summary>
    /// Position and size are written only while the window is Normal, but the state is always
    /// written. The settings stay in memory unless SaveSettingsToDisk is true.
    /// </summary>
    public void SaveSettings(bool SaveSettingsToDisk = false)
    {
        if (this._bolIsLoaded)
        {
            this._formPositionSave(this._form);
            this._formSizeSave(this._form);
            this._formStateSave(this._form);
            if (SaveSettingsToDisk)
            {
                My.MySettingsProperty.Settings.Save();
            }
        }
    }
    private void _formSizeSave(Form theForm)
    {
        try
        {
            // A maximised or minimised form's bounds are not stored, so the last normal size is
            // kept.
            if (theForm.WindowState == FormWindowState.Normal)
            {
                My.MySettingsProperty.Settings[theForm.Name + "_Width"] = theForm.Width;
                My.MySettingsProperty.Settings[theForm.Name + "_Height"] = theForm.Height;
            }
        }
        catch (Exception e) { Interaction.MsgBox("Error saving form size for '" + theForm.Name + "': " + e.Message, MsgBoxStyle.Exclamation); }
    }
    /// <summary>
    /// LoadStateSetting and LoadSettings both pass false, so the stored "_WindowState" value is
    /// used. It is converted to an integer and cast back to FormWindowState.
    /// </summary>
    private void _formStateLoad(Form theForm, bool alwaysMinimise = false)
    {
        try
        {
            int defaultState;
            if (alwaysMinimise)
            {
                defaultState = (int)FormWindowState.Minimized;
                theForm.WindowState = (FormWindowState)defaultState;
            }
            else
            {
                defaultState = Conversions.ToInteger(My.MySettingsProperty.Settings[theForm.Name + "_WindowState"]);
                theForm.WindowState = (FormWindowState)defaultState;
            }

            // Don't show the form if it was minimised from a previous session
            if (defaultState == (int)FormWindowState.Minimized)
            {
                theForm.Hide();
            }
        }
        catch (Exception e) { theForm.ResumeLayout(); Interaction.MsgBox("Error loading form state for '" + theForm.Name + "': " + e.Message, MsgBoxStyle.Exclamation); }
    }
    private void _formStateSave(Form theForm)
    {
        try
        {
            // Stores the enum value itself, which the load path reads back through
            // Conversions.ToInteger.
            My.MySettingsProperty.Settings[theForm.Name + "_WindowState"] = theForm.WindowState;
        }
        catch (Exception e) { theForm.ResumeLayout(); Interaction.MsgBox("Error saving form state for '" + theForm.Name + "': " + e.Message, MsgBoxStyle.Exclamation); }
    }
    /// <summary>
    /// With both defaults at -1, the fallback is the form's current size, turned into a string and
    /// back to an integer.
    /// </summary>
    private void _formSizeLoad(Form theForm, long theDefaultHeight = -1L, long theDefaultWidth = -1L)
    {
        try
        {
            string defaultHeight;
            string defaultWidth;
            if (theDefaultHeight == -1L)
            {
                defaultHeight = Conversions.ToString(theForm.Height);
            }
            else
            {
                defaultHeight = Conversions.ToString(theDefaultHeight);
            }
            if (theDefaultWidth == -1L)
            {
                defaultWidth = Conversions.ToString(theForm.Width);
            }
            else
            {
                defaultWidth = Conversions.ToString(theDefaultWidth);
            }
            // The comparison is a binary (non-text) compare against -1, the value meaning "never
            // saved".
            if (Operators.ConditionalCompareObjectEqual(My.MySettingsProperty.Settings[theForm.Name + "_Height"], -1, false))
            {
                theForm.Height = Conversions.ToInteger(defaultHeight);
            }
            else
            {
                theForm.Height = Conversions.ToInteger(My.MySettingsProperty.Settings[theForm.Name + "_Height"]);
            }
            if (Operators.ConditionalCompareObjectEqual(My.MySettingsProperty.Settings[theForm.Name + "_Width"], -1, false))
            {
                theForm.Width = Conversions.ToInteger(defaultWidth);
            }
            else
            {
                theForm.Width = Conversions.ToInteger(My.MySettingsProperty.Settings[theForm.Name + "_Width"]);
            }

            // Check that the form will sit fully within the current Screen rectangle: if it will not - move it back inside
            if (theForm.Left < 0)
            {
                theForm.Left = 0;
            }
            // For example, on a 1920-wide screen with Left 1500 and Width 800, 1500 + 800 = 2300
            // exceeds 1920, so Left becomes 1120. Only the primary screen's bounds are checked.
            if (theForm.Left + theForm.Width > Screen.PrimaryScreen.Bounds.Width)
            {
                theForm.Left = Screen.PrimaryScreen.Bounds.Width - theForm.Width;
            }
            if (theForm.Top < 0)
            {
                theForm.Top = 0;
            }
            if (theForm.Top + theForm.Height > Screen.PrimaryScreen.Bounds.Height)
            {
                theForm.Top = Screen.PrimaryScreen.Bounds.Height - theForm.Height;
            }
        }
        catch (Exception e) { theForm.ResumeLayout(); Interaction.MsgBox("Error loading form size for '" + theForm.Name + "': " + e.Message, MsgBoxStyle.Exclamation); }
    }
    /// <summary>
    /// Saves the top-left corner only. Size is handled separately by _formSizeSave.
    /// </summary>
    private void _formPositionSave(Form theForm)
    {
        try
        {
            // Don't save the position if the Window State is anything but normal, because who would want to remember always being in that position?
            if (theForm.WindowState == FormWindowState.Normal)
            {
                My.MySettingsProperty.Settings[theForm.Name + "_Left"] = theForm.Left;
                My.MySettingsProperty.Settings[theForm.Name + "_Top"] = theForm.Top;
            }
        }
        catch (Exception e) { Interaction.MsgBox("Error saving form position for '" + theForm.Name + "': " + e.Message, MsgBoxStyle.Exclamation); }
    }
    /// <summary>
    /// Both defaults of -1 mean the form is centred on the primary screen. overrideAutoFix set to
    /// true leaves an off-screen position as it is.
    /// </summary>
    private void _formPositionLoad(Form theForm, long defaultLeft = -1L, long defaultTop = -1L, bool overrideAutoFix = false)
    {
        try
        {
            long checkDefaultLeft;
            if (defaultLeft == -1L)
            {
                // For example, with a screen width of 1920 and a form width of 800, 960 - 400
                // gives a default Left of 560.
                checkDefaultLeft = checked((long)Math.Round(Screen.PrimaryScreen.Bounds.Width / 2d - theForm.Width / 2d));
            }
            else
            {
                checkDefaultLeft = defaultLeft;
            }
            long checkDefaultTop;
            if (defaultTop == -1L)
            {
                checkDefaultTop = checked((long)Math.Round(Screen.PrimaryScreen.Bounds.Height / 2d - theForm.Height / 2d));
            }
            else
            {
                checkDefaultTop = defaultTop;
            }
            if (Operators.ConditionalCompareObjectEqual(My.MySettingsProperty.Settings[theForm.Name + "_Top"], -1, false))
            {
                // The checked cast throws OverflowException if the value does not fit in an int.
                // The catch below reports it with a message box.
                theForm.Top = checked((int)checkDefaultTop);
            }
            else
            {
                // Top is set before Left, and both are set before clamping, so the clamp sees the
                // final stored position.
                theForm.Top = Conversions.ToInteger(My.MySettingsProperty.Settings[theForm.Name + "_Top"]);
            }
            if (Operators.ConditionalCompareObjectEqual(My.MySettingsProperty.Settings[theForm.Name + "_Left"], -1, false))
            {
                theForm.Left = checked((int)checkDefaultLeft);
            }
            else
            {
                theForm.Left = Conversions.ToInteger(My.MySettingsProperty.Settings[theForm.Name + "_Left"]);
            }
            // The clamp works the same way as in _formSizeLoad, so a position saved on a larger or
            // secondary display is pulled back onto the primary screen.
            if (!overrideAutoFix)
            {
                // Check that the form will sit fully within the current Screen rectangle: if it will not - move it back inside
                if (theForm.Left < 0)
                {
                    theForm.Left = 0;
                }
                if (theForm.Left + theForm.Width > Screen.PrimaryScreen.Bounds.Width)
                {
                    theForm.Left = Screen.PrimaryScreen.Bounds.Width - theForm.Width;
                }
                if (theForm.Top < 0)
                {
                    theForm.Top = 0;
                }
                if (theForm.Top + theForm.Height > Screen.PrimaryScreen.Bounds.Height)
                {
                    theForm.Top = Screen.PrimaryScreen.Bounds.Height - theForm.Height;
                }
            }
        }
        catch (Exception e) { Interaction.MsgBox("Error loading form position for '" + theForm.Name + "': " + e.Message, MsgBoxStyle.Exclamation); }
    }
}
