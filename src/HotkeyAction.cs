namespace App.Interop
{
    /// <summary>
    /// What a hotkey runs. ActionN keeps the number N that the settings file stores, and
    /// CustomCommand (64) is a profile's hotkey. The power and input members keep the order of
    /// the power modes 1 to 5 and of MenuKind, which HandleHotkey relies on.
    /// </summary>
    public enum HotkeyAction
    {
        None = 0,
        Action1 = 1,
        Action4 = 4,
        Action7 = 7,
        Action10 = 10,
        Action46 = 46,
        Action47,
        Action48,
        Action49,
        Action50,
        Action51,
        Action52,
        Action53,
        Action54,
        Action55,
        Action56,
        Action57,
        Action58,
        Action59,
        Action60,
        Action61,
        Action62,
        Action63,
        CustomCommand = 64,
        Command1,
        Command2,
        Command3,
        Command4,
        Command5,
        PowerOn,
        PowerStandby,
        PowerSuspend,
        PowerOff,
        PowerOffButton,
        InputVga1,
        InputVga2,
        InputDvi1,
        InputDvi2,
        InputComposite1,
        InputComposite2,
        InputSVideo1,
        InputSVideo2,
        InputTuner1,
        InputTuner2,
        InputTuner3,
        InputComponent1,
        InputComponent2,
        InputComponent3,
        InputDisplayPort1,
        InputDisplayPort2,
        InputHdmi1,
        InputHdmi2,
        BrightnessPreset1,
        BrightnessPreset2,
        BrightnessPreset3,
        BrightnessPreset4,
        BrightnessPreset5,
        BrightnessPreset6,
        ContrastPreset1,
        ContrastPreset2,
        ContrastPreset3,
        ContrastPreset4,
        ContrastPreset5,
        ContrastPreset6
    }

    /// <summary>
    /// The input sources, numbered by the value that the monitor takes for them at code 96.
    /// </summary>
    public enum MenuKind
    {
        Vga1 = 1,
        Vga2,
        Dvi1,
        Dvi2,
        Composite1,
        Composite2,
        SVideo1,
        SVideo2,
        Tuner1,
        Tuner2,
        Tuner3,
        Component1,
        Component2,
        Component3,
        DisplayPort1,
        DisplayPort2,
        Hdmi1,
        Hdmi2
    }

    public enum Language
    {
        Standard,
        Localized,
        Alternate
    }
}
