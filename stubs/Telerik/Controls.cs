// Stand-in for Telerik UI for WinForms (not served by any registry here): the controls BelvaTra
// uses, each on the matching Windows Forms control.
namespace Telerik.WinControls.UI
{
    using System;
    using System.Windows.Forms;
    using Telerik.WinControls.Enumerations;
    using Telerik.WinControls.Primitives;

    public class RadScrollablePanel : Panel { public RadScrollablePanel() { AutoScroll = true; } }
    public class RadGroupBox : GroupBox { }
    public class RadLabel : Label { }
    public class RadGridView : DataGridView { }

    /// <summary>A radio button whose ToggleState On means checked.</summary>
    public class RadRadioButton : RadioButton
    {
        public event EventHandler<StateChangedEventArgs> ToggleStateChanged;

        public ToggleState ToggleState
        {
            get { return Checked ? ToggleState.On : ToggleState.Off; }
            set { Checked = value == ToggleState.On; }
        }

        protected override void OnCheckedChanged(EventArgs e)
        {
            base.OnCheckedChanged(e);
            if (ToggleStateChanged != null) ToggleStateChanged(this, new StateChangedEventArgs(ToggleState));
        }
    }

    public class RadPageViewPage : TabPage { }

    /// <summary>A tab control whose pages are RadPageViewPages.</summary>
    public class RadPageView : TabControl
    {
        public event EventHandler SelectedPageChanged;

        public RadPageViewPage SelectedPage
        {
            get { return SelectedTab as RadPageViewPage; }
            set { SelectedTab = value; }
        }

        protected override void OnSelectedIndexChanged(EventArgs e)
        {
            base.OnSelectedIndexChanged(e);
            if (SelectedPageChanged != null) SelectedPageChanged(this, e);
        }
    }

    /// <summary>A progress bar that moves while waiting.</summary>
    public class RadWaitingBar : ProgressBar
    {
        public void StartWaiting() { Style = ProgressBarStyle.Marquee; MarqueeAnimationSpeed = 30; }
        public void StopWaiting() { Style = ProgressBarStyle.Blocks; MarqueeAnimationSpeed = 0; }
    }
}
