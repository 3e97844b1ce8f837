/*
 * Maps a decimal telemetry reading to an optional pair of text and background colours by testing
 * it against a list of threshold alerts. The constructor stores the list, HasAlerts covers the
 * empty case, and GetAlertColor checks the alerts in list order so that later matches win over
 * earlier ones.
 */
using System;
using System.Collections.Generic;
using TelemetryRendering.Layouts;
using TelemetryRendering.Layouts.ComponentParams;
using TelemetryRendering.Components;

namespace TelemetryRendering
{
    public class TelemetryAlertHelper
    {
        /// <summary>
        /// Holds the caller's list itself rather than a copy, so items added or removed after
        /// construction change later results. It may also be null.
        /// </summary>
        private List<TextValueAlertParams> _alerts { get; set; }
        public bool HasAlerts
        {
            get
            {
                // A null list and an empty list are treated the same: neither has any alert that
                // can apply.
                return _alerts != null && _alerts.Count > 0;
            }
        }
        public TelemetryAlertHelper(List<TextValueAlertParams> alerts)
        {
            _alerts = alerts;
        }
        /// <summary>
        /// For alerts [&gt; 50: red text, yellow background] and [&gt; 80: white text, no
        /// background], a reading of 90 yields white on yellow, 60 yields red on yellow, and 40
        /// yields (null, null).
        /// </summary>
        public (SKColorEx textColor, SKColorEx backgroundColor) GetAlertColor(decimal rawValue)
        {
            if (!HasAlerts)
            {
                return (null, null);
            }
            SKColorEx alertTextColor = null;
            SKColorEx alertBackgroundColor = null;
            // The loop has no early exit: every alert is checked, and the last matching one
            // decides the text colour.
            foreach (var alert in _alerts)
            {
                // A CompareMethod outside the five handled cases matches nothing and leaves both
                // colours unchanged.
                switch (alert.CompareMethod)
                {
                    case TelemetryValueAlertComparer.Equal:
                        if (rawValue == alert.Value)
                        {
                            // The text colour is replaced on every match, even by null. The
                            // background below is replaced only by a non-null value, so an earlier
                            // background survives a later match that sets none.
                            alertTextColor = alert.TextColor;
                            if (alert.BackgroundColor != null)
                            {
                                alertBackgroundColor = alert.BackgroundColor;
                            }
                        }
                        break;
                    case TelemetryValueAlertComparer.GreaterThan:
                        if (rawValue > alert.Value)
                        {
                            alertTextColor = alert.TextColor;
                            if (alert.BackgroundColor != null)
                            {
                                alertBackgroundColor = alert.BackgroundColor;
                            }
                        }
                        break;
                    case TelemetryValueAlertComparer.GreaterThanOrEqual:
                        if (rawValue >= alert.Value)
                        {
                            alertTextColor = alert.TextColor;
                            if (alert.BackgroundColor != null)
                            {
                                alertBackgroundColor = alert.BackgroundColor;
                            }
                        }
                        break;
                    case TelemetryValueAlertComparer.LessThan:
                        if (rawValue < alert.Value)
                        {
                            alertTextColor = alert.TextColor;
                            if (alert.BackgroundColor != null)
                            {
                                alertBackgroundColor = alert.BackgroundColor;
                            }
                        }
                        break;
                    case TelemetryValueAlertComparer.LessThanOrEqual:
                        if (rawValue <= alert.Value)
                        {
                            alertTextColor = alert.TextColor;
                            if (alert.BackgroundColor != null)
                            {
                                alertBackgroundColor = alert.BackgroundColor;
                            }
                        }
                        break;
                }
            }

            return (alertTextColor, alertBackgroundColor);
        }
    }
}
