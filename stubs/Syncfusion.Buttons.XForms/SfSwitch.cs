// Stand-in for Syncfusion's switch (Syncfusion.Buttons.XForms), which no registry here serves.
// It holds its state; StateChanged is raised once a two-way binding has written IsOn back.
using System;
using Xamarin.Forms;

namespace Syncfusion.XForms.Buttons
{
    public class OnState
    {
    }

    public class OffState
    {
    }

    public class SwitchSettings
    {
    }

    public class FluentSwitchSettings<T> : SwitchSettings
    {
        public Color ThumbColor { get; set; }
        public Color TrackColor { get; set; }
        public double TrackBorderWidth { get; set; }
        public Color TrackBorderColor { get; set; }
    }

    public class SwitchStateChangedEventArgs : EventArgs
    {
        public bool? NewValue { get; set; }
    }

    public class SfSwitch : Xamarin.Forms.View
    {
        public static readonly BindableProperty IsOnProperty =
            BindableProperty.Create(nameof(IsOn), typeof(bool), typeof(SfSwitch), false, BindingMode.TwoWay,
                propertyChanged: (bindable, oldValue, newValue) => ((SfSwitch)bindable).OnStateChanged((bool)newValue));

        public static readonly BindableProperty SwitchSettingsProperty =
            BindableProperty.Create(nameof(SwitchSettings), typeof(SwitchSettings), typeof(SfSwitch));

        /// <summary>
        /// IsOn is a plain bool that defaults to false, so this switch has no indeterminate state;
        /// Syncfusion's SfSwitch types IsOn as bool? and can hold null.
        /// </summary>
        public bool IsOn
        {
            get { return (bool)GetValue(IsOnProperty); }
            set { SetValue(IsOnProperty, value); }
        }

        public SwitchSettings SwitchSettings
        {
            get { return (SwitchSettings)GetValue(SwitchSettingsProperty); }
            set { SetValue(SwitchSettingsProperty, value); }
        }

        public event EventHandler<SwitchStateChangedEventArgs> StateChanged;

        void OnStateChanged(bool value)
        {
            VisualStateManager.GoToState(this, value ? "On" : "Off");
            StateChanged?.Invoke(this, new SwitchStateChangedEventArgs { NewValue = value });
        }
    }
}
