/*
 * Renders one text box that shows either a fixed string or a single telemetry reading formatted as
 * text. CreateComponentLayout turns ComponentParams into a fresh TextEntity and sets its starting
 * text: fixed text, an editor sample from Editor_GetSampleValueText, or a runtime placeholder. It
 * also sets up the alert helper and the inversion flag. Each telemetry frame goes through Update,
 * which picks current, session-minimum or session-maximum figures, writes the text, optionally
 * stores the raw value, appends a unit postfix and then calls ApplyAlerts. ApplyAlerts converts
 * the raw value to a decimal and recolours text and background only when that number differs from
 * the last one. The public font and colour properties pass straight through to the current entity,
 * so anything set through them lasts only until the next rebuild.
 */
using System;
using System.Collections.Generic;
using SyreBex.Enums;
using SkiaSharp;
using TelemetryEngine.Extensions;
using TelemetryRendering.Editor;
using TelemetryRendering.Layouts;
using TelemetryRendering.Layouts.ComponentParams;
using TelemetryRendering.LayoutEntities;

namespace TelemetryRendering.Components
{
    /// <summary>
    /// Displays either fixed text or one telemetry value. It shows a sample in the editor and a
    /// placeholder at runtime until data arrives, and can change colours when the numeric value
    /// enters a configured alert range.
    /// </summary>
    public class Text : ComponentBase<TextParams>, IComponent
    {
        /// <summary>
        /// Created anew in each CreateComponentLayout over the list held by ComponentParams.Alerts.
        /// ApplyAlerts asks it for a text and background colour pair for a decimal reading.
        /// CreateComponentLayout reads its HasAlerts to decide whether raw-value tracking must be
        /// forced on.
        /// </summary>
        private TelemetryAlertHelper _alertHelper;

        /// <summary>
        /// Starts at decimal.MaxValue so the first real reading always counts as a change and alert
        /// colours get applied at least once. It is reset here and in CreateComponentLayout, so a
        /// rebuilt layout re-evaluates alerts even when the value has not moved.
        /// </summary>
        private decimal _lastRawValue = decimal.MaxValue;

        /// <summary>
        /// Cached result of combining InvertValue with CanInvertValueType, recomputed on every
        /// rebuild. Update passes this one flag to both the text call and the raw-value call in
        /// each branch, so the shown text and the number compared against alerts are inverted
        /// together or not at all.
        /// </summary>
        private bool _bInvertValue;

        /// <summary>
        /// The only entry placed in Elements. It is replaced on every rebuild, so any reference
        /// taken from it earlier points at an entity that is no longer drawn. All pass-through
        /// properties, Value and Update read or write whichever instance is current.
        /// </summary>
        private TextEntity _text;

        /// <summary>
        /// Width and height defaults of 256 by 48. At a height of 48, the height-based default font
        /// size in CreateComponentLayout comes to 40. That size is used only when the params carry
        /// no positive font size.
        /// </summary>
        protected override int DefaultWidth
        {
            get
            {
                return 256;
            }
        }

        protected override int DefaultHeight
        {
            get
            {
                return 48;
            }
        }

        /// <summary>
        /// Returns false, so width and height are reported as independent of each other. The
        /// default font size follows height alone, so widening the box changes the entity's width
        /// but not its default font size.
        /// </summary>
        protected override bool LockAspect
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Null, so the editor imposes no upper size limit.
        /// </summary>
        public override SKSize? Editor_MaxSize { get; }

        /// <summary>
        /// At height 16, Height - 8 gives exactly 8, the clamp value in CreateComponentLayout. The
        /// clamp therefore changes the font size only for heights below this editor minimum.
        /// </summary>
        public override SKSize? Editor_MinSize { get; } = new SKSize(16, 16);

        public string Editor_ComponentName
        {
            get
            {
                // Starts from the base ComponentName. It is returned unchanged when
                // ComponentParams is null or the label is empty, so the name itself is never
                // shortened, even when it is longer than the 20-character budget.
                var ss = this.ComponentName;
                if (this.ComponentParams != null)
                {
                    // For fixed text the label is the current displayed text. For telemetry it is
                    // the display name of the chosen value type.
                    var val = ComponentParams.ValueType == TelemetryValueTypes.None ? _text?.Value : new SelectableEnum<TelemetryValueTypes>(ComponentParams.ValueType).Name;
                    // The editor label is capped at about 20 characters: the component name, " (",
                    // the value label and ")". For example, a 4-character name leaves len = 14,
                    // and an 18-character label is cut to 12 characters plus "..". Names of 14 or
                    // more characters leave len <= 4, so no suffix is added.
                    var len = 20 - (ss.Length + 2);
                    // len > 4 leaves room for at least three label characters plus "..". For
                    // example, with len = 5 a long label becomes its first 3 characters followed
                    // by "..". A null or empty label, such as fixed text set to "", adds no
                    // parentheses at all.
                    if (len > 4 && !string.IsNullOrEmpty(val))
                    {
                        if (val.Length > len)
                        {
                            // Substring(0, len - 2) cannot run past the end here, because this
                            // branch requires val.Length > len. The two characters it leaves out
                            // are filled by the dots, so the part inside the brackets is exactly
                            // len characters long.
                            ss = ss + " (" + val.Substring(0, len - 2) + "..)";
                        }
                        else
                        {
                            // A label that fits is shown whole. For example, a 4-character name
                            // with a 10-character label gives len 14 and no truncation.
                            ss = ss + " (" + val + ")";
                        }
                    }
                }
                return ss;
            }
        }

        /// <summary>
        /// Read only inside ApplyAlerts. Toggling it has no visible effect until the raw value next
        /// changes, because ApplyAlerts stops early while readings repeat. Switching it on leaves
        /// in place whatever background an earlier alert already set on the entity.
        /// </summary>
        public bool DeferAlertBackgroundEffects { get; set; }

        /// <summary>
        /// Assigned together with ActiveAlertTextColor from a single GetAlertColor call. Both keep
        /// their last values while readings repeat, are null or are non-numeric. Both are updated
        /// even when the entity's background is left untouched.
        /// </summary>
        public SKColorEx ActiveAlertBackgroundColor { get; private set; }

        public SKColorEx ActiveAlertTextColor { get; private set; }

        /// <summary>
        /// Boxed result of the GetRawValue_* call that matches the branch Update took. Only Update
        /// writes it, and only while TrackRawValue is true. Nothing clears it, so after tracking is
        /// turned off it still holds the last tracked value.
        /// </summary>
        public object RawValue { get; private set; }

        /// <summary>
        /// When false, Update skips every GetRawValue_* call and ApplyAlerts returns at once. Text
        /// changes still show, but alerts never touch the colours.
        /// </summary>
        public bool TrackRawValue { get; set; }

        /// <summary>
        /// Write-only; it forwards to the entity and is ignored when no entity exists.
        /// </summary>
        public TextFontTypes FontType
        {
            // CreateComponentLayout later assigns FontType from ComponentParams, so a value set
            // here lasts only until the next rebuild.
            set
            {
                if (_text != null)
                {
                    _text.FontType = value;
                }
            }
        }

        /// <summary>
        /// All pass-through properties read from and write to the current TextEntity. Writes are
        /// dropped while it is null, and reads return the listed defaults.
        /// </summary>
        public string FontName
        {
            get
            {
                if (_text != null)
                {
                    return _text.FontName;
                }
                // With no entity, the font name reads as TextEntity.Font_Default and the size as
                // TextEntity.DefaultFontSize. That size is not the height-based one
                // CreateComponentLayout would compute.
                return TextEntity.Font_Default;
            }
            set
            {
                if (_text != null)
                {
                    _text.FontName = value;
                }
            }
        }

        public float FontSize
        {
            get
            {
                if (_text != null)
                {
                    return _text.FontSize;
                }
                return TextEntity.DefaultFontSize;
            }
            set
            {
                if (_text != null)
                {
                    _text.FontSize = value;
                }
            }
        }

        public SKColor TextColor
        {
            get
            {
                if (_text != null)
                {
                    return _text.TextColor;
                }
                // Text, background and border colours all read as white without an entity. For the
                // background this differs from the transparent fallback in ApplyAlerts and from
                // the transparent editor default.
                return SKColors.White;
            }
            set
            {
                if (_text != null)
                {
                    _text.TextColor = value;
                }
            }
        }

        public SKColor BackgroundColor
        {
            get
            {
                if (_text != null)
                {
                    return _text.BackgroundColor;
                }
                return SKColors.White;
            }
            set
            {
                if (_text != null)
                {
                    _text.BackgroundColor = value;
                }
            }
        }

        public SKColor BorderColor
        {
            get
            {
                if (_text != null)
                {
                    return _text.BorderColor;
                }
                return SKColors.White;
            }
            set
            {
                if (_text != null)
                {
                    _text.BorderColor = value;
                }
            }
        }

        public int BorderWidth
        {
            get
            {
                if (_text != null)
                {
                    return _text.BorderWidth;
                }
                // Border width and chamfer read as 0 without an entity, and the bold and italic
                // getters below read as false.
                return 0;
            }
            set
            {
                if (_text != null)
                {
                    _text.BorderWidth = value;
                }
            }
        }

        public int Chamfer
        {
            get
            {
                if (_text != null)
                {
                    return _text.Chamfer;
                }
                return 0;
            }
            set
            {
                if (_text != null)
                {
                    _text.Chamfer = value;
                }
            }
        }

        public Padding Padding
        {
            get
            {
                // Returns null when there is no entity, unlike the other getters, which supply
                // defaults.
                return _text?.Padding;
            }
            set
            {
                if (_text != null)
                {
                    _text.Padding = value;
                }
            }
        }

        public bool IsBold
        {
            get
            {
                return _text?.IsBold ?? false;
            }
            set
            {
                if (_text != null)
                {
                    _text.IsBold = value;
                }
            }
        }

        public bool IsItalic
        {
            get
            {
                return _text?.IsItalic ?? false;
            }
            set
            {
                if (_text != null)
                {
                    _text.IsItalic = value;
                }
            }
        }

        /// <summary>
        /// Returns the text currently displayed, including any unit postfix, never null.
        /// </summary>
        public string Value
        {
            get
            {
                // Value reads whatever the entity holds, which after Update includes any unit
                // postfix. It is therefore not a clean numeric reading; RawValue holds that when
                // tracking is on.
                return _text?.Value ?? "";
            }
        }

        /// <summary>
        /// The layout is built right after the base constructor has run. Once construction returns,
        /// _text, _alertHelper and a non-null ComponentParams with a non-null Alerts list are all
        /// in place.
        /// </summary>
        public Text(PageComponent pageComponent) : base(pageComponent)
        {
            CreateComponentLayout();
        }

        protected override void CreateComponentLayout()
        {
            this._lastRawValue = decimal.MaxValue;
            // A new TextEntity is built on every layout rebuild. Anything set earlier through the
            // pass-through properties below is lost and replaced from ComponentParams.
            this._text = new TextEntity(0, 0, this.Width, this.Height, (float)this.Scale);

            // Params and their alert list are created on demand so the alert helper and the
            // assignments below never see null.
            if (this.ComponentParams == null)
            {
                // The new TextParams carries only the defaults of its own type, not those from
                // Editor_CreateDefaultComponentParams. An instance built without params therefore
                // does not get the yellow "Custom Text" setup.
                this.ComponentParams = new TextParams();
            }
            if (this.ComponentParams.Alerts == null)
            {
                this.ComponentParams.Alerts = new List<TextValueAlertParams>();
            }
            // The helper gets the same list instance that ComponentParams holds.
            this._alertHelper = new TelemetryAlertHelper(ComponentParams.Alerts);

            // Inversion is honoured only for value types the helper accepts. For other types the
            // InvertValue flag is ignored in both the text and the raw value.
            this._bInvertValue = this.ComponentParams.InvertValue && TelemetryValueHelper.CanInvertValueType(this.ComponentParams.ValueType);

            // Default font size is derived from the height when the params give none (FontSize <=
            // 0). For example, height 48 gives 40, and height 12 gives 4, which is clamped to 8.
            var defaultFontSize = this.Height - 8;
            if (defaultFontSize < 8)
            {
                defaultFontSize = 8;
            }

            // Colours, border width and chamfer come straight from params with no fallback, unlike
            // the font size. ApplyAlerts later falls back to these same params colours when no
            // alert matches.
            this._text.BackgroundColor = this.ComponentParams.BackgroundColor;
            this._text.TextColor = this.ComponentParams.TextColor;
            this._text.BorderColor = this.ComponentParams.BorderColor;
            this._text.BorderWidth = this.ComponentParams.BorderWidth;
            this._text.Chamfer = this.ComponentParams.Chamfer;
            // Fixed text is used only when no value type is chosen, and a null Text becomes "".
            // With a value type, the editor selection shows a realistic sample and runtime shows a
            // placeholder until the first Update.
            this._text.Value = this.ComponentParams.ValueType != TelemetryValueTypes.None
                ? (this.IsEditorSelected ? Text.Editor_GetSampleValueText(this.ComponentParams.ValueType) : this.Runtime_GetDefaultValueText(this.ComponentParams.ValueType))
                : (this.ComponentParams.Text ?? "");
            // A missing font type falls back to the enum's default value.
            this._text.FontType = this.ComponentParams.FontType.GetValueOrDefault();
            // A params FontSize of 32 is used as is. A value of 0 or below falls back to the
            // height-based size, for example 40 at the default height of 48.
            this._text.FontSize = this.ComponentParams.FontSize > 0 ? this.ComponentParams.FontSize : defaultFontSize;
            // Alignment and the bold and italic flags are copied as is. ShrinkToFit is only handed
            // to the entity, and this type does no text measuring of its own.
            this._text.Alignment = this.ComponentParams.TextAlignment;
            this._text.IsBold = this.ComponentParams.IsBold;
            this._text.IsItalic = this.ComponentParams.IsItalic;
            this._text.ShrinkToFit = this.ComponentParams.ShrinkToFit;

            // Any configured alert forces raw-value tracking, because ApplyAlerts does nothing
            // without it. This never switches tracking off, so a true value set by a caller
            // survives a layout rebuild.
            if (this._alertHelper.HasAlerts)
            {
                this.TrackRawValue = true;
            }

            // Elements is replaced rather than appended to, so the entity from the previous build
            // stops being drawn and only the new one remains.
            this.Elements = new List<ILayoutEntity>{
                    this._text
                };
        }

        /// <summary>
        /// Runtime placeholders are shown before telemetry arrives. Counters show "0", readings
        /// that need live data show "--", and values that may simply not exist yet (names, deltas,
        /// last/fastest laps) show nothing. The unit types return the unit string itself, which
        /// never changes with telemetry.
        /// </summary>
        private string Runtime_GetDefaultValueText(TelemetryValueTypes type)
        {
            // Every listed case returns a fixed string except the four unit types, which read
            // ComponentFactory statics. Nothing here reads instance state, even though the method
            // is not static.
            switch (type)
            {
                case TelemetryValueTypes.Speed:
                    return "0";

                case TelemetryValueTypes.RPM:
                    return "0";

                case TelemetryValueTypes.Gear:
                    // Gear starts at "N", while both suggested-gear types start blank.
                    return "N";

                case TelemetryValueTypes.SuggestedGear:
                    return "";

                case TelemetryValueTypes.SuggestedGearWhenDifferent:
                    return "";

                case TelemetryValueTypes.Position:
                    return "0";

                case TelemetryValueTypes.PositionOrdinal:
                    return "0";

                case TelemetryValueTypes.PositionXOfY:
                    // The X-of-Y placeholders use the same " / " spacing as the editor samples,
                    // for example "0 / 0" against "25 / 32".
                    return "0 / 0";
                case TelemetryValueTypes.LapNumber:
                    return "0";

                case TelemetryValueTypes.LapsCompleted:
                    return "0";

                case TelemetryValueTypes.LapXOfY:
                    return "0 / 0";

                case TelemetryValueTypes.LapTime:
                    // LapTime starts at "0.000" with three decimals, while LastLapTime and
                    // FastestLapTime start blank.
                    return "0.000";

                case TelemetryValueTypes.LastLapTime:
                    return "";

                case TelemetryValueTypes.FastestLapTime:
                    return "";

                case TelemetryValueTypes.FastestLapNumber:
                    return "";

                case TelemetryValueTypes.DriverAheadDelta:
                    return "";

                case TelemetryValueTypes.DriverAheadName:
                    return "";

                case TelemetryValueTypes.DriverBehindDelta:
                    return "";

                case TelemetryValueTypes.DriverBehindName:
                    return "";

                case TelemetryValueTypes.ReferenceLapDelta:
                    return "";

                case TelemetryValueTypes.LapProgressPct:
                    return "--";

                case TelemetryValueTypes.SessionName:
                    // The session name placeholders are a practice label and its short form, while
                    // Editor_GetSampleValueText returns a qualifying label. The two switches never
                    // show the same session text.
                    return "PRACTICE";

                case TelemetryValueTypes.SessionNameShort:
                    return "PRAC";

                case TelemetryValueTypes.SessionTimeRemaining:
                    // Both session-time placeholders use "0:00", whereas their editor samples go
                    // through ToSessionTimeString.
                    return "0:00";

                case TelemetryValueTypes.SessionTimeElapsed:
                    return "0:00";

                case TelemetryValueTypes.SessionNumLaps:
                    return "0";

                case TelemetryValueTypes.SessionNumPlayers:
                    return "0";

                case TelemetryValueTypes.SessionLapsRemaining:
                    return "0";

                case TelemetryValueTypes.SessionDistanceTravelled:
                    return "0";

                case TelemetryValueTypes.SessionProgress:
                    return "--";

                case TelemetryValueTypes.FullCarName:
                    return "";

                case TelemetryValueTypes.CarName:
                    return "";

                case TelemetryValueTypes.CarClass:
                    return "";

                case TelemetryValueTypes.CarClassShort:
                    return "";

                case TelemetryValueTypes.FullTrackName:
                    return "";

                case TelemetryValueTypes.TrackName:
                    return "";

                case TelemetryValueTypes.TrackVariation:
                    return "";

                case TelemetryValueTypes.TrackLength:
                    return "";

                case TelemetryValueTypes.SteeringAnglePct:
                    return "--";
                case TelemetryValueTypes.ThrottlePct:
                    return "--";
                case TelemetryValueTypes.BrakePct:
                    return "--";
                case TelemetryValueTypes.ClutchPct:
                    return "--";
                case TelemetryValueTypes.AmbientTemp:
                    return "--";
                case TelemetryValueTypes.TrackTemp:
                    return "--";
                case TelemetryValueTypes.WaterTemp:
                    return "--";
                case TelemetryValueTypes.WaterPressure:
                    return "--";
                case TelemetryValueTypes.OilTemp:
                    return "--";
                case TelemetryValueTypes.OilPressure:
                    return "--";
                case TelemetryValueTypes.FuelLevel:
                    return "--";
                case TelemetryValueTypes.FuelLevelPct:
                    return "--";
                case TelemetryValueTypes.FuelMix:
                    return "";
                case TelemetryValueTypes.FuelPressure:
                    return "--";
                case TelemetryValueTypes.FuelUseLapAvg:
                    return "--";
                case TelemetryValueTypes.FuelUseLapLast:
                    return "--";
                case TelemetryValueTypes.FuelUseMinAvg:
                    return "--";
                case TelemetryValueTypes.FuelUseMinLast:
                    return "--";
                case TelemetryValueTypes.FuelLapsToEmptyAvg:
                    return "--";
                case TelemetryValueTypes.FuelLapsToEmptyLast:
                    return "--";
                case TelemetryValueTypes.FuelMinsToEmptyAvg:
                    return "--";
                case TelemetryValueTypes.FuelMinsToEmptyLast:
                    return "--";
                case TelemetryValueTypes.FuelTargetUsageToFinish:
                    return "--";
                case TelemetryValueTypes.Horsepower:
                    return "--";
                case TelemetryValueTypes.Torque:
                    return "--";
                case TelemetryValueTypes.Odometer:
                    return "--";
                case TelemetryValueTypes.GearChanges:
                    return "--";
                case TelemetryValueTypes.TopSpeed:
                    return "--";
                case TelemetryValueTypes.PitLaneSpeedLimitKPH:
                    return "--";
                case TelemetryValueTypes.PitstopRejoinPosition:
                    return "--";
                case TelemetryValueTypes.PitstopRejoinPositionOrdinal:
                    return "--";
                case TelemetryValueTypes.PitstopWindowIdealLap:
                    return "--";
                case TelemetryValueTypes.PitstopWindowLatestLap:
                    return "--";
                case TelemetryValueTypes.TyreAgeSinceLastPitstop:
                    return "--";
                case TelemetryValueTypes.DamageAeroPct:
                    return "--";
                case TelemetryValueTypes.DamageEnginePct:
                    return "--";
                case TelemetryValueTypes.DamageTransmissionPct:
                    return "--";
                case TelemetryValueTypes.UOM_Fuel:
                    // The unit strings are read from ComponentFactory when the layout is built.
                    // They stay only until the first Update with full telemetry, which writes over
                    // the text for every value type other than None.
                    return ComponentFactory.UOM_FuelString;
                case TelemetryValueTypes.UOM_Pressure:
                    return ComponentFactory.UOM_PressureString;
                case TelemetryValueTypes.UOM_Speed:
                    return ComponentFactory.UOM_SpeedString;
                case TelemetryValueTypes.UOM_Temperature:
                    return ComponentFactory.UOM_TemperatureString;
                case TelemetryValueTypes.FL_TyreTemp:
                    // Core tyre and brake temperatures start at "0". Surface temperatures,
                    // pressures and wear figures start at "--", and tyre names start blank. The
                    // same pattern repeats for all four wheels.
                    return "0";
                case TelemetryValueTypes.FL_TyrePressure:
                    return "--";
                case TelemetryValueTypes.FL_TyreWearPct:
                    return "--";
                case TelemetryValueTypes.FL_BrakeTemp:
                    return "0";
                case TelemetryValueTypes.FL_BrakeWearPct:
                    return "--";
                case TelemetryValueTypes.FL_SuspensionWearPct:
                    return "--";
                case TelemetryValueTypes.FL_TyreSurfaceTemp:
                    return "--";
                case TelemetryValueTypes.FL_TyreName:
                    return "";
                case TelemetryValueTypes.FR_TyreTemp:
                    return "0";
                case TelemetryValueTypes.FR_TyrePressure:
                    return "--";
                case TelemetryValueTypes.FR_TyreWearPct:
                    return "--";
                case TelemetryValueTypes.FR_BrakeTemp:
                    return "0";
                case TelemetryValueTypes.FR_BrakeWearPct:
                    return "--";
                case TelemetryValueTypes.FR_SuspensionWearPct:
                    return "--";
                case TelemetryValueTypes.FR_TyreSurfaceTemp:
                    return "--";
                case TelemetryValueTypes.FR_TyreName:
                    return "";
                case TelemetryValueTypes.RL_TyreTemp:
                    return "0";
                case TelemetryValueTypes.RL_TyrePressure:
                    return "--";
                case TelemetryValueTypes.RL_TyreWearPct:
                    return "--";
                case TelemetryValueTypes.RL_BrakeTemp:
                    return "0";
                case TelemetryValueTypes.RL_BrakeWearPct:
                    return "--";
                case TelemetryValueTypes.RL_SuspensionWearPct:
                    return "--";
                case TelemetryValueTypes.RL_TyreSurfaceTemp:
                    return "--";
                case TelemetryValueTypes.RL_TyreName:
                    return "";
                case TelemetryValueTypes.RR_TyreTemp:
                    return "0";
                case TelemetryValueTypes.RR_TyrePressure:
                    return "--";
                case TelemetryValueTypes.RR_TyreWearPct:
                    return "--";
                case TelemetryValueTypes.RR_BrakeTemp:
                    return "0";
                case TelemetryValueTypes.RR_BrakeWearPct:
                    return "--";
                case TelemetryValueTypes.RR_SuspensionWearPct:
                    return "--";
                case TelemetryValueTypes.RR_TyreSurfaceTemp:
                    return "--";
                case TelemetryValueTypes.RR_TyreName:
                    return "";
                case TelemetryValueTypes.CurrentLap_LapNumber:
                    // Every current, last and best lap statistic starts at "--", lap numbers and
                    // tyre symbols included. This differs from the top-level LapNumber placeholder
                    // "0".
                    return "--";
                case TelemetryValueTypes.CurrentLap_LapTime:
                    return "--";
                case TelemetryValueTypes.CurrentLap_Sector1Time:
                    return "--";
                case TelemetryValueTypes.CurrentLap_Sector2Time:
                    return "--";
                case TelemetryValueTypes.CurrentLap_Sector3Time:
                    return "--";
                case TelemetryValueTypes.CurrentLap_TyreSymbol:
                    return "--";
                case TelemetryValueTypes.CurrentLap_MinSpeedKPH:
                    return "--";
                case TelemetryValueTypes.CurrentLap_AvgSpeedKPH:
                    return "--";
                case TelemetryValueTypes.CurrentLap_MaxSpeedKPH:
                    return "--";
                case TelemetryValueTypes.CurrentLap_MaxRPM:
                    return "--";
                case TelemetryValueTypes.CurrentLap_TopGearMaxRPM:
                    return "--";
                case TelemetryValueTypes.CurrentLap_TopGear:
                    return "--";
                case TelemetryValueTypes.CurrentLap_LapPctFullThrottle:
                    return "--";
                case TelemetryValueTypes.CurrentLap_FuelUsageLPerLap:
                    return "--";
                case TelemetryValueTypes.CurrentLap_FuelUsageLPerMin:
                    return "--";
                case TelemetryValueTypes.LastLap_LapNumber:
                    return "--";
                case TelemetryValueTypes.LastLap_LapTime:
                    return "--";
                case TelemetryValueTypes.LastLap_Sector1Time:
                    return "--";
                case TelemetryValueTypes.LastLap_Sector2Time:
                    return "--";
                case TelemetryValueTypes.LastLap_Sector3Time:
                    return "--";
                case TelemetryValueTypes.LastLap_TyreSymbol:
                    return "--";
                case TelemetryValueTypes.LastLap_MinSpeedKPH:
                    return "--";
                case TelemetryValueTypes.LastLap_AvgSpeedKPH:
                    return "--";
                case TelemetryValueTypes.LastLap_MaxSpeedKPH:
                    return "--";
                case TelemetryValueTypes.LastLap_MaxRPM:
                    return "--";
                case TelemetryValueTypes.LastLap_TopGearMaxRPM:
                    return "--";
                case TelemetryValueTypes.LastLap_TopGear:
                    return "--";
                case TelemetryValueTypes.LastLap_LapPctFullThrottle:
                    return "--";
                case TelemetryValueTypes.LastLap_FuelUsageLPerLap:
                    return "--";
                case TelemetryValueTypes.LastLap_FuelUsageLPerMin:
                    return "--";
                case TelemetryValueTypes.BestLap_LapNumber:
                    return "--";
                case TelemetryValueTypes.BestLap_LapTime:
                    return "--";
                case TelemetryValueTypes.BestLap_Sector1Time:
                    return "--";
                case TelemetryValueTypes.BestLap_Sector2Time:
                    return "--";
                case TelemetryValueTypes.BestLap_Sector3Time:
                    return "--";
                case TelemetryValueTypes.BestLap_TyreSymbol:
                    return "--";
                case TelemetryValueTypes.BestLap_MinSpeedKPH:
                    return "--";
                case TelemetryValueTypes.BestLap_AvgSpeedKPH:
                    return "--";
                case TelemetryValueTypes.BestLap_MaxSpeedKPH:
                    return "--";
                case TelemetryValueTypes.BestLap_MaxRPM:
                    return "--";
                case TelemetryValueTypes.BestLap_TopGearMaxRPM:
                    return "--";
                case TelemetryValueTypes.BestLap_TopGear:
                    return "--";
                case TelemetryValueTypes.BestLap_LapPctFullThrottle:
                    return "--";
                case TelemetryValueTypes.BestLap_FuelUsageLPerLap:
                    return "--";
                case TelemetryValueTypes.BestLap_FuelUsageLPerMin:
                    return "--";

                default:
                    // None and any value type not listed fall here and show blank until the first
                    // Update. CreateComponentLayout never calls this switch with None, because
                    // fixed text is used for that case.
                    return String.Empty;
            }
        }

        /// <summary>
        /// Static, so the editor can preview a value type without an instance. Unit-dependent
        /// samples follow the current ComponentFactory unit settings, so the preview matches what
        /// the user's chosen units would show. Unknown types give an empty string.
        /// </summary>
        public static string Editor_GetSampleValueText(TelemetryValueTypes type)
        {
            switch (type)
            {
                case TelemetryValueTypes.Speed:
                    // The sample is converted with ToMPH or ToKPH according to the speed unit
                    // setting, so both unit systems go through the same extension methods used for
                    // live values.
                    return (ComponentFactory.UOM_Speed == UOM_Method_Speed.Imperial ? new decimal(100).ToMPH(0) : new decimal(100).ToKPH(0)).ToString();

                case TelemetryValueTypes.RPM:
                    // RPM is formatted with plain int.ToString, so the sample has no thousands
                    // separator.
                    return (19999).ToString();

                case TelemetryValueTypes.Gear:
                    // Gear samples go through ToGearString with the flag false. SuggestedGear and
                    // SuggestedGearWhenDifferent share one sample.
                    return ((sbyte)(2)).ToGearString(false);

                case TelemetryValueTypes.SuggestedGear:
                    return ((sbyte)(3)).ToGearString(false);

                case TelemetryValueTypes.SuggestedGearWhenDifferent:
                    return ((sbyte)(3)).ToGearString(false);


                case TelemetryValueTypes.Position:
                    return (25).ToString();

                case TelemetryValueTypes.PositionOrdinal:
                    // Position and PositionOrdinal share the number 25: the plain form comes from
                    // ToString and the ordinal form from ToOrdinal.
                    return (25).ToOrdinal();

                case TelemetryValueTypes.PositionXOfY:
                    // X-of-Y samples are literals rather than formatted numbers. Their first parts
                    // match the Position and LapsCompleted samples, 25 and 29, and LapXOfY's
                    // second part matches the LapNumber sample, 30.
                    return "25 / 32";
                case TelemetryValueTypes.LapNumber:
                    return (30).ToString();

                case TelemetryValueTypes.LapsCompleted:
                    return (29).ToString();

                case TelemetryValueTypes.LapXOfY:
                    return "29 / 30";

                case TelemetryValueTypes.LapTime:
                    // Lap time samples use ToLapTimeString with the flag false. Every lap and
                    // sector time in this switch uses that same formatter and flag.
                    return (new decimal(95.234)).ToLapTimeString(false);

                case TelemetryValueTypes.LastLapTime:
                    return (new decimal(77.987)).ToLapTimeString(false);

                case TelemetryValueTypes.FastestLapTime:
                    return (new decimal(76.123)).ToLapTimeString(false);

                case TelemetryValueTypes.FastestLapNumber:
                    return (23).ToString();

                case TelemetryValueTypes.DriverAheadDelta:
                    // Delta samples show both signs through ToGapTimeString: -5.678 for the driver
                    // ahead, 5.678 for the driver behind and 0.345 for the reference lap.
                    return (new decimal(-5.678)).ToGapTimeString();

                case TelemetryValueTypes.DriverAheadName:
                    return "Driver Ahead";

                case TelemetryValueTypes.DriverBehindDelta:
                    return (new decimal(5.678)).ToGapTimeString();

                case TelemetryValueTypes.DriverBehindName:
                    return "Driver Behind";

                case TelemetryValueTypes.ReferenceLapDelta:
                    return (new decimal(0.345)).ToGapTimeString();

                case TelemetryValueTypes.LapProgressPct:
                    // Percentage samples are literal strings with the % sign built in. The runtime
                    // placeholders for most percentage types show "--" instead.
                    return "55%";

                case TelemetryValueTypes.SessionName:
                    return "QUALIFYING";

                case TelemetryValueTypes.SessionNameShort:
                    return "QUAL";

                case TelemetryValueTypes.SessionTimeRemaining:
                    // Session times and the fuel minutes-to-empty samples all go through
                    // ToSessionTimeString from a decimal, so their format follows that one
                    // extension method.
                    return ((decimal)108000).ToSessionTimeString();

                case TelemetryValueTypes.SessionTimeElapsed:
                    return ((decimal)90000).ToSessionTimeString();

                case TelemetryValueTypes.SessionNumLaps:
                    return (50).ToString();

                case TelemetryValueTypes.SessionNumPlayers:
                    return (32).ToString();

                case TelemetryValueTypes.SessionLapsRemaining:
                    return (22).ToString();

                case TelemetryValueTypes.SessionDistanceTravelled:
                    // decimal.ToString uses the current culture. The separator in this sample and
                    // the other plain decimal samples, such as the fuel laps-to-empty figures,
                    // follows the machine's culture settings.
                    return new decimal(123.45).ToString();

                case TelemetryValueTypes.SessionProgress:
                    return "25 / 30";

                case TelemetryValueTypes.FullCarName:
                    // Car and track names are fixed strings that do not depend on any unit
                    // setting.
                    return "Ferrari 488 GT3";

                case TelemetryValueTypes.CarName:
                    return "Ferrari 488";

                case TelemetryValueTypes.CarClass:
                    return "GT3";

                case TelemetryValueTypes.CarClassShort:
                    return "GT3";

                case TelemetryValueTypes.FullTrackName:
                    // The track length sample follows the speed unit setting to choose miles or
                    // kilometres, with one decimal place, and the distance unit string is
                    // appended.
                    return "Brands Hatch, Indy (" + (ComponentFactory.UOM_Speed == UOM_Method_Speed.Imperial ? ((new decimal(1900)).ToMi(1)) : (new decimal(1900)).ToKm(1)) + " " + ComponentFactory.UOM_DistanceString + ")";

                case TelemetryValueTypes.TrackName:
                    return "Brands Hatch";

                case TelemetryValueTypes.TrackVariation:
                    return "Indy";

                case TelemetryValueTypes.TrackLength:
                    // Built by the same expression as the bracketed part of FullTrackName, so the
                    // two samples show the same length and unit string only while both expressions
                    // stay alike.
                    return ((ComponentFactory.UOM_Speed == UOM_Method_Speed.Imperial ? ((new decimal(1900)).ToMi(1)) : (new decimal(1900)).ToKm(1)) + " " + ComponentFactory.UOM_DistanceString);

                case TelemetryValueTypes.SteeringAnglePct:
                    return "-100%";

                case TelemetryValueTypes.ThrottlePct:
                    return "100%";

                case TelemetryValueTypes.BrakePct:
                    return "100%";

                case TelemetryValueTypes.ClutchPct:
                    return "100%";

                case TelemetryValueTypes.AmbientTemp:
                    // Temperature samples use whole degrees in both units. The test is for
                    // Metric_C only, so any other temperature setting gives Fahrenheit.
                    return (ComponentFactory.UOM_Temperature == UOM_Method_Temperature.Metric_C ? (new decimal(35).ToDegC(0)) : (new decimal(35).ToDegF(0))).ToString();

                case TelemetryValueTypes.TrackTemp:
                    return (ComponentFactory.UOM_Temperature == UOM_Method_Temperature.Metric_C ? (new decimal(48).ToDegC(0)) : (new decimal(48).ToDegF(0))).ToString();

                case TelemetryValueTypes.WaterTemp:
                    return (ComponentFactory.UOM_Temperature == UOM_Method_Temperature.Metric_C ? (new decimal(102).ToDegC(0)) : (new decimal(102).ToDegF(0))).ToString();

                case TelemetryValueTypes.WaterPressure:
                    // Pressure samples use two decimals for bar and whole numbers for PSI. Tyre
                    // pressures further down use one decimal for PSI.
                    return (ComponentFactory.UOM_Pressure == UOM_Method_Pressure.Metric_Bar ? (new decimal(150).ToBar(2)) : (new decimal(150).ToPSI(0))).ToString();

                case TelemetryValueTypes.OilTemp:
                    return (ComponentFactory.UOM_Temperature == UOM_Method_Temperature.Metric_C ? (new decimal(260).ToDegC(0)) : (new decimal(260).ToDegF(0))).ToString();

                case TelemetryValueTypes.OilPressure:
                    // Pressure samples test for Metric_Bar only, so any other pressure setting
                    // gives PSI.
                    return (ComponentFactory.UOM_Pressure == UOM_Method_Pressure.Metric_Bar ? (new decimal(250).ToBar(2)) : (new decimal(250).ToPSI(0))).ToString();

                case TelemetryValueTypes.FuelLevel:
                    // Fuel samples always go through ToLitres regardless of any fuel unit setting.
                    return (new decimal(64.5).ToLitres(1)).ToString();

                case TelemetryValueTypes.FuelLevelPct:
                    return "100%";

                case TelemetryValueTypes.FuelMix:
                    return "Rich";

                case TelemetryValueTypes.FuelPressure:
                    return (ComponentFactory.UOM_Pressure == UOM_Method_Pressure.Metric_Bar ? (new decimal(400).ToBar(2)) : (new decimal(400).ToPSI(0))).ToString();

                case TelemetryValueTypes.FuelUseLapAvg:
                    // Fuel-use samples keep two decimals, against one for the fuel level sample.
                    return (new decimal(2.25).ToLitres(2)).ToString();

                case TelemetryValueTypes.FuelUseLapLast:
                    return (new decimal(2.35).ToLitres(2)).ToString();

                case TelemetryValueTypes.FuelUseMinAvg:
                    return (new decimal(2.45).ToLitres(2)).ToString();

                case TelemetryValueTypes.FuelUseMinLast:
                    return (new decimal(2.55).ToLitres(2)).ToString();

                case TelemetryValueTypes.FuelLapsToEmptyAvg:
                    return new decimal(22.5).ToString();

                case TelemetryValueTypes.FuelLapsToEmptyLast:
                    return new decimal(23.5).ToString();

                case TelemetryValueTypes.FuelMinsToEmptyAvg:
                    return ((decimal)54000).ToSessionTimeString();

                case TelemetryValueTypes.FuelMinsToEmptyLast:
                    return ((decimal)57600).ToSessionTimeString();

                case TelemetryValueTypes.FuelTargetUsageToFinish:
                    // The number comes from ToLitres with two decimals and is wrapped in a literal
                    // " L / Lap" label, which does not read UOM_FuelString.
                    return string.Format("{0} L / Lap", new decimal(2.25).ToLitres(2));

                case TelemetryValueTypes.Horsepower:
                    // From here through the damage types the samples are literal strings.
                    // Speed-like values such as TopSpeed and PitLaneSpeedLimitKPH therefore do not
                    // follow the speed unit setting.
                    return "502";

                case TelemetryValueTypes.Torque:
                    return "470";

                case TelemetryValueTypes.Odometer:
                    return "1242.8";

                case TelemetryValueTypes.GearChanges:
                    return "163";

                case TelemetryValueTypes.TopSpeed:
                    return "251";

                case TelemetryValueTypes.PitLaneSpeedLimitKPH:
                    return "60";

                case TelemetryValueTypes.PitstopRejoinPosition:
                    return "3";

                case TelemetryValueTypes.PitstopRejoinPositionOrdinal:
                    return "3rd";

                case TelemetryValueTypes.PitstopWindowIdealLap:
                    return "15";

                case TelemetryValueTypes.PitstopWindowLatestLap:
                    return "20";

                case TelemetryValueTypes.TyreAgeSinceLastPitstop:
                    return "10";

                case TelemetryValueTypes.DamageAeroPct:
                    return "100%";

                case TelemetryValueTypes.DamageEnginePct:
                    return "100%";

                case TelemetryValueTypes.DamageTransmissionPct:
                    return "100%";

                case TelemetryValueTypes.UOM_Fuel:
                    // The unit types return the same ComponentFactory strings as the runtime
                    // placeholders, so sample and placeholder agree for these four.
                    return ComponentFactory.UOM_FuelString;

                case TelemetryValueTypes.UOM_Pressure:
                    return ComponentFactory.UOM_PressureString;

                case TelemetryValueTypes.UOM_Speed:
                    return ComponentFactory.UOM_SpeedString;

                case TelemetryValueTypes.UOM_Temperature:
                    return ComponentFactory.UOM_TemperatureString;

                case TelemetryValueTypes.FL_TyreTemp:
                    // All four wheels use identical inputs, so the corners preview alike: 102 for
                    // core tyre temperature, 108 for surface temperature, 600 for brakes and 150
                    // for pressure.
                    return (ComponentFactory.UOM_Temperature == UOM_Method_Temperature.Metric_C ? (new decimal(102).ToDegC(0)) : (new decimal(102).ToDegF(0))).ToString();

                case TelemetryValueTypes.FL_TyrePressure:
                    return (ComponentFactory.UOM_Pressure == UOM_Method_Pressure.Metric_Bar ? (new decimal(150).ToBar(2)) : (new decimal(150).ToPSI(1))).ToString();

                case TelemetryValueTypes.FL_TyreWearPct:
                    return "100%";

                case TelemetryValueTypes.FL_BrakeTemp:
                    return (ComponentFactory.UOM_Temperature == UOM_Method_Temperature.Metric_C ? (new decimal(600).ToDegC(0)) : (new decimal(600).ToDegF(0))).ToString();

                case TelemetryValueTypes.FL_BrakeWearPct:
                    return "100%";

                case TelemetryValueTypes.FL_SuspensionWearPct:
                    return "100%";

                case TelemetryValueTypes.FL_TyreSurfaceTemp:
                    return (ComponentFactory.UOM_Temperature == UOM_Method_Temperature.Metric_C ? (new decimal(108).ToDegC(0)) : (new decimal(108).ToDegF(0))).ToString();

                case TelemetryValueTypes.FL_TyreName:
                    return "Soft";

                case TelemetryValueTypes.FR_TyreTemp:
                    return (ComponentFactory.UOM_Temperature == UOM_Method_Temperature.Metric_C ? (new decimal(102).ToDegC(0)) : (new decimal(102).ToDegF(0))).ToString();

                case TelemetryValueTypes.FR_TyrePressure:
                    return (ComponentFactory.UOM_Pressure == UOM_Method_Pressure.Metric_Bar ? (new decimal(150).ToBar(2)) : (new decimal(150).ToPSI(1))).ToString();

                case TelemetryValueTypes.FR_TyreWearPct:
                    return "100%";

                case TelemetryValueTypes.FR_BrakeTemp:
                    return (ComponentFactory.UOM_Temperature == UOM_Method_Temperature.Metric_C ? (new decimal(600).ToDegC(0)) : (new decimal(600).ToDegF(0))).ToString();

                case TelemetryValueTypes.FR_BrakeWearPct:
                    return "100%";

                case TelemetryValueTypes.FR_SuspensionWearPct:
                    return "100%";

                case TelemetryValueTypes.FR_TyreSurfaceTemp:
                    return (ComponentFactory.UOM_Temperature == UOM_Method_Temperature.Metric_C ? (new decimal(108).ToDegC(0)) : (new decimal(108).ToDegF(0))).ToString();

                case TelemetryValueTypes.FR_TyreName:
                    return "Soft";

                case TelemetryValueTypes.RL_TyreTemp:
                    return (ComponentFactory.UOM_Temperature == UOM_Method_Temperature.Metric_C ? (new decimal(102).ToDegC(0)) : (new decimal(102).ToDegF(0))).ToString();

                case TelemetryValueTypes.RL_TyrePressure:
                    return (ComponentFactory.UOM_Pressure == UOM_Method_Pressure.Metric_Bar ? (new decimal(150).ToBar(2)) : (new decimal(150).ToPSI(1))).ToString();

                case TelemetryValueTypes.RL_TyreWearPct:
                    return "100%";

                case TelemetryValueTypes.RL_BrakeTemp:
                    return (ComponentFactory.UOM_Temperature == UOM_Method_Temperature.Metric_C ? (new decimal(600).ToDegC(0)) : (new decimal(600).ToDegF(0))).ToString();

                case TelemetryValueTypes.RL_BrakeWearPct:
                    return "100%";

                case TelemetryValueTypes.RL_SuspensionWearPct:
                    return "100%";

                case TelemetryValueTypes.RL_TyreSurfaceTemp:
                    return (ComponentFactory.UOM_Temperature == UOM_Method_Temperature.Metric_C ? (new decimal(108).ToDegC(0)) : (new decimal(108).ToDegF(0))).ToString();

                case TelemetryValueTypes.RL_TyreName:
                    return "Soft";

                case TelemetryValueTypes.RR_TyreTemp:
                    return (ComponentFactory.UOM_Temperature == UOM_Method_Temperature.Metric_C ? (new decimal(102).ToDegC(0)) : (new decimal(102).ToDegF(0))).ToString();

                case TelemetryValueTypes.RR_TyrePressure:
                    return (ComponentFactory.UOM_Pressure == UOM_Method_Pressure.Metric_Bar ? (new decimal(150).ToBar(2)) : (new decimal(150).ToPSI(1))).ToString();

                case TelemetryValueTypes.RR_TyreWearPct:
                    return "100%";

                case TelemetryValueTypes.RR_BrakeTemp:
                    return (ComponentFactory.UOM_Temperature == UOM_Method_Temperature.Metric_C ? (new decimal(600).ToDegC(0)) : (new decimal(600).ToDegF(0))).ToString();

                case TelemetryValueTypes.RR_BrakeWearPct:
                    return "100%";

                case TelemetryValueTypes.RR_SuspensionWearPct:
                    return "100%";

                case TelemetryValueTypes.RR_TyreSurfaceTemp:
                    return (ComponentFactory.UOM_Temperature == UOM_Method_Temperature.Metric_C ? (new decimal(108).ToDegC(0)) : (new decimal(108).ToDegF(0))).ToString();

                case TelemetryValueTypes.RR_TyreName:
                    return "Soft";

                case TelemetryValueTypes.CurrentLap_LapNumber:
                    // The current-lap number and lap time reuse the LapNumber and LapTime samples,
                    // 30 and 95.234.
                    return (30).ToString();

                case TelemetryValueTypes.CurrentLap_LapTime:
                    return (new decimal(95.234)).ToLapTimeString(false);

                case TelemetryValueTypes.CurrentLap_Sector1Time:
                    // The three current-lap sector samples add up to the current-lap time: 22.334
                    // + 43.296 + 29.604 = 95.234.
                    return (new decimal(22.334)).ToLapTimeString(false);

                case TelemetryValueTypes.CurrentLap_Sector2Time:
                    return (new decimal(43.296)).ToLapTimeString(false);

                case TelemetryValueTypes.CurrentLap_Sector3Time:
                    return (new decimal(29.604)).ToLapTimeString(false);

                case TelemetryValueTypes.CurrentLap_TyreSymbol:
                    return "S";

                case TelemetryValueTypes.CurrentLap_MinSpeedKPH:
                    // Per-lap speed, RPM, gear, throttle and fuel figures are literal strings and
                    // are not passed through any unit converter.
                    return "64";

                case TelemetryValueTypes.CurrentLap_AvgSpeedKPH:
                    return "168";

                case TelemetryValueTypes.CurrentLap_MaxSpeedKPH:
                    return "215";

                case TelemetryValueTypes.CurrentLap_MaxRPM:
                    return "7898";

                case TelemetryValueTypes.CurrentLap_TopGearMaxRPM:
                    return "7688";

                case TelemetryValueTypes.CurrentLap_TopGear:
                    return "6";

                case TelemetryValueTypes.CurrentLap_LapPctFullThrottle:
                    return "63";

                case TelemetryValueTypes.CurrentLap_FuelUsageLPerLap:
                    return "2.34";

                case TelemetryValueTypes.CurrentLap_FuelUsageLPerMin:
                    return "1.88";

                case TelemetryValueTypes.LastLap_LapNumber:
                    // The last-lap number 29 is one below the current-lap sample and equal to the
                    // LapsCompleted sample.
                    return (29).ToString();

                case TelemetryValueTypes.LastLap_LapTime:
                    return (new decimal(90.234)).ToLapTimeString(false);

                case TelemetryValueTypes.LastLap_Sector1Time:
                    return (new decimal(20.464)).ToLapTimeString(false);

                case TelemetryValueTypes.LastLap_Sector2Time:
                    return (new decimal(44.266)).ToLapTimeString(false);

                case TelemetryValueTypes.LastLap_Sector3Time:
                    return (new decimal(24.504)).ToLapTimeString(false);

                case TelemetryValueTypes.LastLap_TyreSymbol:
                    return "S";

                case TelemetryValueTypes.LastLap_MinSpeedKPH:
                    return "71";

                case TelemetryValueTypes.LastLap_AvgSpeedKPH:
                    return "174";

                case TelemetryValueTypes.LastLap_MaxSpeedKPH:
                    return "225";

                case TelemetryValueTypes.LastLap_MaxRPM:
                    return "7887";

                case TelemetryValueTypes.LastLap_TopGearMaxRPM:
                    return "7696";

                case TelemetryValueTypes.LastLap_TopGear:
                    return "6";

                case TelemetryValueTypes.LastLap_LapPctFullThrottle:
                    return "65";

                case TelemetryValueTypes.LastLap_FuelUsageLPerLap:
                    return "2.38";

                case TelemetryValueTypes.LastLap_FuelUsageLPerMin:
                    return "1.91";

                case TelemetryValueTypes.BestLap_LapNumber:
                    return (17).ToString();

                case TelemetryValueTypes.BestLap_LapTime:
                    return (new decimal(88.577)).ToLapTimeString(false);

                case TelemetryValueTypes.BestLap_Sector1Time:
                    // The best-lap sectors add up to the best-lap time: 19.484 + 41.449 + 27.644 =
                    // 88.577.
                    return (new decimal(19.484)).ToLapTimeString(false);

                case TelemetryValueTypes.BestLap_Sector2Time:
                    return (new decimal(41.449)).ToLapTimeString(false);

                case TelemetryValueTypes.BestLap_Sector3Time:
                    return (new decimal(27.644)).ToLapTimeString(false);

                case TelemetryValueTypes.BestLap_TyreSymbol:
                    return "S";

                case TelemetryValueTypes.BestLap_MinSpeedKPH:
                    return "73";

                case TelemetryValueTypes.BestLap_AvgSpeedKPH:
                    return "177";

                case TelemetryValueTypes.BestLap_MaxSpeedKPH:
                    return "228";

                case TelemetryValueTypes.BestLap_MaxRPM:
                    return "7915";

                case TelemetryValueTypes.BestLap_TopGearMaxRPM:
                    return "7701";

                case TelemetryValueTypes.BestLap_TopGear:
                    return "6";

                case TelemetryValueTypes.BestLap_LapPctFullThrottle:
                    return "66";

                case TelemetryValueTypes.BestLap_FuelUsageLPerLap:
                    return "2.39";

                case TelemetryValueTypes.BestLap_FuelUsageLPerMin:
                    return "1.93";

                default:
                    // Unlisted types, None included, give an empty sample.
                    return String.Empty;
            }
        }

        /// <summary>
        /// Defaults for a newly placed component are fixed text on a transparent background in
        /// yellow at size 32, so it is visible on any overlay.
        /// </summary>
        public override object Editor_CreateDefaultComponentParams()
        {
            // ValueType None makes a new component fixed text, which Update leaves alone. No
            // Alerts list is set, so CreateComponentLayout supplies an empty one and tracking is
            // not forced. FontSize 32 overrides the height-based default, and border width and
            // chamfer keep TextParams defaults.
            return new TextParams
            {
                BackgroundColor = SKColors.Transparent,
                FontSize = 32,
                IsBold = false,
                IsItalic = false,
                Text = "Custom Text",
                TextAlignment = AlignmentMethods.Center,
                TextColor = SKColors.Yellow,
                ValueType = TelemetryValueTypes.None
            };
        }

        /// <summary>
        /// Nothing to reset: all state is rebuilt by CreateComponentLayout or overwritten by the
        /// next Update.
        /// </summary>
        public void Reset()
        {
        }

        /// <summary>
        /// Called with each telemetry frame. It rewrites the text and, when tracking, RawValue,
        /// then reapplies alert colours.
        /// </summary>
        public void Update(TelemetryEngine.Telemetry.Telemetry telemetry)
        {
            // Fixed-text components are never changed by telemetry.
            if (this.ComponentParams == null || this.ComponentParams.ValueType == TelemetryValueTypes.None)
            {
                // Returning here also skips ApplyAlerts, so alerts never recolour fixed text.
                return;
            }
            // If any required telemetry section is missing, the update is skipped entirely. The
            // previous text, raw value and alert colours stay as they were.
            if (telemetry.SessionInfo == null || telemetry.Player == null || telemetry.Car == null || telemetry.Track == null)
            {
                // Only these four sections are checked. The telemetry argument itself must not be
                // null, and GameCapabilities is passed on unchecked.
                return;
            }

            // Session minimum and maximum sources only apply when the helper reports that the
            // value type has car metrics or session-info metrics. Car metrics are checked first.
            // Any other combination, including an unsupported min/max request, falls through to
            // the current value.
            if (this.ComponentParams.ValueSource == TelemetryValueSources.SessionMinimumValue && TelemetryValueHelper.HasCarMetrics(this.ComponentParams.ValueType))
            {
                // Within each branch, the text and the raw value come from the same metrics
                // object, value type and inversion flag. The alert comparison therefore matches
                // the shown figure, apart from the postfix added later.
                this._text.Value = TelemetryValueHelper.GetValueText_CarMetric(telemetry.Car.Minimums, this.ComponentParams.ValueType, telemetry.GameCapabilities, this._bInvertValue);
                if (this.TrackRawValue)
                {
                    // The raw value is fetched by its own call rather than parsed back from the
                    // text.
                    this.RawValue = TelemetryValueHelper.GetRawValue_CarMetric(telemetry.Car.Minimums, this.ComponentParams.ValueType, telemetry.GameCapabilities, this._bInvertValue);
                }
            }
            else if (this.ComponentParams.ValueSource == TelemetryValueSources.SessionMinimumValue && TelemetryValueHelper.HasSessionInfoMetrics(this.ComponentParams.ValueType))
            {
                // Reached when a minimum is requested for a type that has session-info metrics but
                // no car metrics; it reads SessionInfo.Minimums.
                this._text.Value = TelemetryValueHelper.GetValueText_SessionInfoMetric(telemetry.SessionInfo.Minimums, this.ComponentParams.ValueType, telemetry.GameCapabilities, this._bInvertValue);
                if (this.TrackRawValue)
                {
                    this.RawValue = TelemetryValueHelper.GetRawValue_SessionInfoMetric(telemetry.SessionInfo.Minimums, this.ComponentParams.ValueType, telemetry.GameCapabilities, this._bInvertValue);
                }
            }
            else if (this.ComponentParams.ValueSource == TelemetryValueSources.SessionMaximumValue && TelemetryValueHelper.HasCarMetrics(this.ComponentParams.ValueType))
            {
                // For example, SessionMaximumValue with a type that has car metrics reads
                // Car.Maximums. The same request for a type with neither kind of metric lands in
                // the current-value branch.
                this._text.Value = TelemetryValueHelper.GetValueText_CarMetric(telemetry.Car.Maximums, this.ComponentParams.ValueType, telemetry.GameCapabilities, this._bInvertValue);
                if (this.TrackRawValue)
                {
                    this.RawValue = TelemetryValueHelper.GetRawValue_CarMetric(telemetry.Car.Maximums, this.ComponentParams.ValueType, telemetry.GameCapabilities, this._bInvertValue);
                }
            }
            else if (this.ComponentParams.ValueSource == TelemetryValueSources.SessionMaximumValue && TelemetryValueHelper.HasSessionInfoMetrics(this.ComponentParams.ValueType))
            {
                // The maximum counterpart of the session-info minimum branch, for types without
                // car metrics.
                this._text.Value = TelemetryValueHelper.GetValueText_SessionInfoMetric(telemetry.SessionInfo.Maximums, this.ComponentParams.ValueType, telemetry.GameCapabilities, this._bInvertValue);
                if (this.TrackRawValue)
                {
                    this.RawValue = TelemetryValueHelper.GetRawValue_SessionInfoMetric(telemetry.SessionInfo.Maximums, this.ComponentParams.ValueType, telemetry.GameCapabilities, this._bInvertValue);
                }
            }
            else
            {
                // Current value is the default path for every source that is not a supported
                // session minimum or maximum.
                this._text.Value = TelemetryValueHelper.GetValueText_Current(telemetry, this.ComponentParams.ValueType, this._bInvertValue);
                if (this.TrackRawValue)
                {
                    this.RawValue = TelemetryValueHelper.GetRawValue_Current(telemetry, this.ComponentParams.ValueType, this._bInvertValue);
                }
            }

            // The unit postfix is appended after the value text is built, so it never reaches
            // RawValue or the alert comparison. Pressure and speed get a separating space;
            // temperature and fuel units are appended directly.
            if (this.ComponentParams.PostfixType != TextPostfixTypes.None)
            {
                // There is no default case, so an unlisted postfix type adds nothing. For example,
                // a text of "87" becomes "87 " plus the speed unit string, but "87" followed
                // directly by the temperature unit string.
                switch (this.ComponentParams.PostfixType)
                {
                    case TextPostfixTypes.UOM_Pressure:
                        this._text.Value += " " + ComponentFactory.UOM_PressureString;
                        break;

                    case TextPostfixTypes.UOM_Temperature:
                        this._text.Value += ComponentFactory.UOM_TemperatureString;
                        break;

                    case TextPostfixTypes.UOM_Speed:
                        this._text.Value += " " + ComponentFactory.UOM_SpeedString;
                        break;

                    case TextPostfixTypes.UOM_Fuel:
                        this._text.Value += ComponentFactory.UOM_FuelString;
                        break;
                }
            }

            // Alerts run after the text is set, so a colour change and a new value appear in the
            // same frame.
            this.ApplyAlerts();
        }

        /// <summary>
        /// Turns RawValue into alert colours and pushes them into the entity. Its only caller is
        /// Update, once the frame's text is final. A rebuild alone never recolours; the next Update
        /// with a numeric reading does.
        /// </summary>
        private void ApplyAlerts()
        {
            // RawValue is only filled while TrackRawValue is true. Without it there is nothing to
            // compare against the alert thresholds.
            if (!this.TrackRawValue)
            {
                return;
            }
            if (this.RawValue == null)
            {
                return;
            }

            // Raw values that RawToDecimal cannot convert are ignored, so alerts apply only to
            // numeric readings.
            var newRawValue = TelemetryValueHelper.RawToDecimal(this.RawValue);
            if (!newRawValue.HasValue)
            {
                return;
            }

            // Alert colours are only recomputed when the numeric value changes. If TextColor or
            // BackgroundColor is set from outside between two equal readings, that setting stays
            // until the value moves again.
            if (newRawValue == _lastRawValue)
            {
                // Example: right after a rebuild, _lastRawValue is decimal.MaxValue, so a reading
                // of 87 passes and sets the colours. A second 87 stops here, and 88 passes again
                // and recomputes them.
                return;
            }

            // Stored only after a usable decimal is obtained. Null or non-numeric readings leave
            // the previous value in place, so the last alert colours stay on screen.
            _lastRawValue = newRawValue.Value;

            (this.ActiveAlertTextColor, this.ActiveAlertBackgroundColor) = this._alertHelper.GetAlertColor(this._lastRawValue);

            // Fallback order is alert colour, then configured colour, then white. A null alert
            // colour means no alert matched, so the configured colour returns once the value
            // leaves every alert range.
            this._text.TextColor = this.ActiveAlertTextColor ?? this.ComponentParams.TextColor ?? SKColors.White;
            // When deferred, the background is left alone here. ActiveAlertBackgroundColor is
            // still updated, so a parent can draw the alert background itself.
            if(!this.DeferAlertBackgroundEffects)
            {
                // Falls back to transparent rather than white, unlike the text colour, so an
                // unconfigured background stays invisible after an alert clears.
                this._text.BackgroundColor = this.ActiveAlertBackgroundColor ?? this.ComponentParams.BackgroundColor ?? SKColors.Transparent;
            }
        }

        /// <summary>
        /// Hides the base Render rather than overriding it, so the hidden check applies only when
        /// called through this type. The component's own position is added to the supplied offsets.
        /// </summary>
        public new void Render(RenderLayoutSkiaCanvasRendererBase canvas, float xOffset, float yOffset)
        {
            if (this.IsHidden)
            {
                // Update has no hidden check, so text and colours keep changing while hidden if
                // Update is called, and are current when the component is shown again.
                return;
            }
            // The component's position is added to the parent's offset. For example, X = 10 with
            // xOffset = 100 draws at 110.
            base.Render(canvas, this.X + xOffset, this.Y + yOffset);
        }

        /// <summary>
        /// Same hidden check, drawing at the component's own position with no parent offset.
        /// </summary>
        public new void Render(RenderLayoutSkiaCanvasRendererBase canvas)
        {
            if (this.IsHidden)
            {
                return;
            }
            // Gives the same result as the other overload called with both offsets at zero.
            base.Render(canvas, this.X, this.Y);
        }
    }
}
