/*
 * Turns changes in a telemetry frame's controller button bit flags into a mapped function, so a
 * held button fires once and not on every frame. The constructor keeps only Telemetry-sourced
 * assignments and resolves each into a ResolvedButtonMap. CheckForInput compares each frame's
 * flags with the flags cached from the previous call. Reset clears that cache.
 */
using LanteTor.Shared.Models;
using System.Collections.Generic;
using System.Linq;
using TelemetryEngine.Telemetry;
using TelemetryInterfaces.ButtonMappings;

namespace LanteTor.Shared.Helpers
{
    public class InputMonitoringHelper_Telemetry : ITelemetryInputMonitoringHelper
    {
        private List<ResolvedButtonMap> _buttonMappings;

        /// <summary>
        /// Button flags from the previous CheckForInput call that got past the early returns;
        /// starts at zero, meaning no buttons held.
        /// </summary>
        private long _lastControllerButtonFlags;

        public InputMonitoringHelper_Telemetry(List<ButtonMapAssignment> buttonMappings)
        {
            if (buttonMappings == null)
            {
                buttonMappings = new List<ButtonMapAssignment>();
            }

            // A null list is treated as empty, so CheckForInput then always returns None.
            this._buttonMappings = (from e in buttonMappings
                                    where e.Source == ButtonMapInputSource.Telemetry
                                    select new ResolvedButtonMap(e)).ToList();
        }

        public void Reset()
        {
            // After this, any buttons already held at the next CheckForInput count as newly
            // pressed and can fire their mapping again.
            this._lastControllerButtonFlags = 0;
        }

        public ButtonMapFunctionTypes CheckForInput(TelemetryEngine.Telemetry.Telemetry telemetry)
        {
            // If there are no button maps, quit out
            if (this._buttonMappings.Count == 0)
            {
                return ButtonMapFunctionTypes.None;
            }

            // There will never be input if nothing has changed.
            if (telemetry.ControllerButtonFlags == this._lastControllerButtonFlags)
            {
                return ButtonMapFunctionTypes.None;
            }

            // Always cache the last value
            var newlyPressedFlags = telemetry.ControllerButtonFlags & ~this._lastControllerButtonFlags;
            // Bits set now but not last time are the new presses. For example, last 0b0101 and now
            // 0b0110 gives 0b0010, so held or released buttons never trigger. The cache is updated
            // before matching, so an early return on a match still records the current state.
            this._lastControllerButtonFlags = telemetry.ControllerButtonFlags;

            // Check each mapping for a match
            for (int i = 0; i < this._buttonMappings.Count; i++)
            {
                var e = this._buttonMappings[i];
                // The first mapping in list order wins if it is for the frame's game interface and
                // shares any newly pressed bit. Other mappings hit by the same press are ignored.
                if (e != null && e.Input != null
                    && e.Input.GameInterface == telemetry.GameInterface
                    && (e.Input.ControllerButtonFlags & newlyPressedFlags) > 0)
                {
                    return e.Function;
                }
            }

            // Nothing mapped to the function, return
            return ButtonMapFunctionTypes.None;
        }

        /// <summary>
        /// Copy of an assignment's group, function and telemetry-specific input, taken once at
        /// construction.
        /// </summary>
        public class ResolvedButtonMap
        {
            public int ButtonGroup { get; set; }

            public ButtonMapFunctionTypes Function { get; set; }

            public ButtonMap_Telemetry Input { get; set; }


            public ResolvedButtonMap(ButtonMapAssignment buttonMapAssignment)
            {
                this.ButtonGroup = buttonMapAssignment.ButtonGroup;
                this.Function = buttonMapAssignment.Function;

                // Entries whose Input is null stay in the list, but CheckForInput skips them.
                this.Input = buttonMapAssignment.GetMappingAs_Telemetry();
            }
        }

    }

}
