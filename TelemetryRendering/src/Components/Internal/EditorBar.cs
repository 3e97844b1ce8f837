using SkiaSharp;
using System;
using System.Collections.Generic;

using TelemetryEngine.Telemetry;

using TelemetryRendering.Drawing;
using TelemetryRendering.Editor;
using TelemetryRendering.LayoutEntities;
using TelemetryRendering.Layouts;
using TelemetryRendering.Layouts.ComponentParams;

namespace TelemetryRendering.Components.Internal
{
    /// <summary>
    /// The layout editor's own bar, two rows high and as wide as the canvas. The top row shows the
    /// page, its orientation and design size, and the selected component, with the audio,
    /// fullscreen, save and close buttons on the right; the bottom row holds the editing buttons
    /// (glyph over label). A click on a button raises OnClick with its function; a click anywhere
    /// else is left unhandled, so the editor selects the bar and it can be dragged.
    /// </summary>
    public class EditorBar : ComponentBase<EmptyParams>, IComponent
    {
        #region Fields

        /// <summary>
        /// Height of one row of the bar, in canvas pixels; the bar is two rows high. The editor
        /// places the bar's centre this far above the bottom edge, so the bar sits on it.
        /// </summary>
        public const int EditorBarHeight = 48;

        private const int ButtonMargin = 4;

        /// <summary>
        /// Buttons of the bottom row, left to right.
        /// </summary>
        private static readonly EditorBarFunction[] MainFunctions = new[]
        {
            EditorBarFunction.AddComponent,
            EditorBarFunction.SelectExistingComponent,
            EditorBarFunction.EditComponent,
            EditorBarFunction.RemoveComponent,
            EditorBarFunction.ChangeSnapTo,
            EditorBarFunction.EditPage,
            EditorBarFunction.Undo,
            EditorBarFunction.Redo,
        };

        /// <summary>
        /// Glyph-only buttons at the right of the top row, left to right.
        /// </summary>
        private static readonly EditorBarFunction[] HeaderFunctions = new[]
        {
            EditorBarFunction.ToggleAudio,
            EditorBarFunction.ToggleFullscreen,
            EditorBarFunction.SavePage,
            EditorBarFunction.Close,
        };

        private List<EditorBarButton> _buttons = new List<EditorBarButton>();

        private TextEntity _pageInfo;
        private TextEntity _selectedComponent;

        private string _pageName = "";
        private PageOrientation _pageOrientation = PageOrientation.Landscape;
        private int _designWidth;
        private int _designHeight;
        private string _selectedComponentName = "";
        private int _gridSize;
        private bool _bCanUndo;
        private bool _bCanRedo;
        private bool _bAudioMuted;
        private bool _bIsFullscreen;

        #endregion

        #region Properties

        protected override int DefaultWidth => 960;
        protected override int DefaultHeight => EditorBarHeight * 2;
        protected override bool LockAspect => false;

        public string Editor_ComponentName => Strings.PageComponentTypes_Editor_Toolbar;

        /// <summary>
        /// The bar has no editable properties, so no properties handle is drawn or hit.
        /// </summary>
        public override bool Editor_HasProperties => false;

        #endregion

        #region Events

        /// <summary>
        /// Raised for a click on an enabled button, with the button's function and the click
        /// position relative to the bar.
        /// </summary>
        public event EventHandler<EditorBarClickEventArgs> OnClick;

        #endregion

        /// <summary>
        /// The page component gives the bar's centre and the size of the canvas; the bar takes the
        /// canvas width and its own height.
        /// </summary>
        public EditorBar(PageComponent pageComponent)
            : base(pageComponent)
        {
            ApplyCanvasSizeChanges(pageComponent.Width, pageComponent.Height, false);
        }

        #region Internals

        protected override void CreateComponentLayout()
        {
            _buttons = new List<EditorBarButton>();

            int rowHeight = EditorBarHeight;

            var elements = new List<ILayoutEntity>
            {
                new BackgroundEntity(0, 0, Width, Height, 1m, Skins.EditorBar_BG, Skins.EditorBar_Border, 2)
            };

            // Top row: square glyph buttons from the right edge, the texts in the space left.
            int headerButtonSize = rowHeight - (2 * ButtonMargin);
            float headerButtonsLeft = Width - (HeaderFunctions.Length * (headerButtonSize + ButtonMargin));

            for (int i = 0; i < HeaderFunctions.Length; i++)
            {
                var rect = SKRect.Create(headerButtonsLeft + (i * (headerButtonSize + ButtonMargin)), ButtonMargin, headerButtonSize, headerButtonSize);
                _buttons.Add(new EditorBarButton(HeaderFunctions[i], rect, _fontAwesome, 22, 0, Skins.EditorBar_HeaderButtonText));
            }

            float textWidth = Math.Max(0, headerButtonsLeft - (3 * ButtonMargin));

            _pageInfo = new TextEntity(2 * ButtonMargin, 0, textWidth * 0.5f, rowHeight, 1f, TextFontTypes.Default, 16, AlignmentMethods.Left, true);
            _pageInfo.TextColor = Skins.EditorBar_HeaderText;
            _pageInfo.IsBold = true;

            _selectedComponent = new TextEntity((2 * ButtonMargin) + (textWidth * 0.5f), 0, textWidth * 0.5f, rowHeight, 1f, TextFontTypes.Default, 16, AlignmentMethods.Left, true);
            _selectedComponent.TextColor = Skins.EditorBar_HeaderText;

            // Bottom row: the editing buttons share the width evenly.
            float buttonWidth = Math.Max(0, (Width - ((MainFunctions.Length + 1) * ButtonMargin)) / MainFunctions.Length);

            for (int i = 0; i < MainFunctions.Length; i++)
            {
                var rect = SKRect.Create(ButtonMargin + (i * (buttonWidth + ButtonMargin)), rowHeight + ButtonMargin, buttonWidth, rowHeight - (2 * ButtonMargin));

                var textColor = MainFunctions[i] == EditorBarFunction.AddComponent || MainFunctions[i] == EditorBarFunction.EditComponent ? Skins.EditorBar_AddEditComponent
                    : MainFunctions[i] == EditorBarFunction.RemoveComponent ? Skins.EditorBar_RemoveComponent
                    : Skins.EditorBar_HeaderText;

                _buttons.Add(new EditorBarButton(MainFunctions[i], rect, _fontAwesome, 18, 11, textColor));
            }

            elements.Add(_pageInfo);
            elements.Add(_selectedComponent);
            foreach (var button in _buttons)
            {
                elements.AddRange(button.Elements);
            }

            Elements = elements;

            UpdateButtons();
        }

        /// <summary>
        /// Brings the texts, glyphs and enabled states in line with the state the editor last set.
        /// </summary>
        private void UpdateButtons()
        {
            if (_pageInfo == null)
            {
                return;
            }

            _pageInfo.Value = string.IsNullOrEmpty(_pageName) && _designWidth == 0 ? "" : $"{_pageName} ({_pageOrientation} {_designWidth}x{_designHeight})";
            _selectedComponent.Value = _selectedComponentName ?? "";

            bool bHasSelection = !string.IsNullOrEmpty(_selectedComponentName);

            foreach (var button in _buttons)
            {
                switch (button.Function)
                {
                    case EditorBarFunction.AddComponent:
                        button.Set(FontAwesomeGlyphs.plus_circle, "Add", true);
                        break;
                    case EditorBarFunction.SelectExistingComponent:
                        button.Set(FontAwesomeGlyphs.object_group, "Select", true);
                        break;
                    case EditorBarFunction.EditComponent:
                        button.Set(FontAwesomeGlyphs.pencil_alt, "Edit", bHasSelection);
                        break;
                    case EditorBarFunction.RemoveComponent:
                        button.Set(FontAwesomeGlyphs.trash_alt, "Remove", bHasSelection);
                        break;
                    case EditorBarFunction.ChangeSnapTo:
                        button.Set(FontAwesomeGlyphs.th_large, _gridSize > 0 ? $"Snap {_gridSize}" : "Snap Off", true);
                        break;
                    case EditorBarFunction.EditPage:
                        button.Set(FontAwesomeGlyphs.cog, "Page", true);
                        break;
                    case EditorBarFunction.Undo:
                        button.Set(FontAwesomeGlyphs.undo, "Undo", _bCanUndo);
                        break;
                    case EditorBarFunction.Redo:
                        button.Set(FontAwesomeGlyphs.redo, "Redo", _bCanRedo);
                        break;
                    case EditorBarFunction.ToggleAudio:
                        button.Set(_bAudioMuted ? FontAwesomeGlyphs.volume_mute : FontAwesomeGlyphs.volume_up, "", true);
                        break;
                    case EditorBarFunction.ToggleFullscreen:
                        button.Set(_bIsFullscreen ? FontAwesomeGlyphs.compress : FontAwesomeGlyphs.expand, "", true);
                        break;
                    case EditorBarFunction.SavePage:
                        button.Set(FontAwesomeGlyphs.save, "", true);
                        break;
                    case EditorBarFunction.Close:
                        button.Set(FontAwesomeGlyphs.times_circle, "", true);
                        break;
                }
            }
        }

        #endregion

        #region Editor state

        /// <summary>
        /// Grid size shown on the snap button; 0 shows snapping as off.
        /// </summary>
        public void SetGridSize(int gridSize)
        {
            _gridSize = gridSize;
            UpdateButtons();
        }

        /// <summary>
        /// An empty name means nothing is selected, which disables Edit and Remove.
        /// </summary>
        public void SetSelectedComponentName(string componentName)
        {
            _selectedComponentName = componentName ?? "";
            UpdateButtons();
        }

        /// <summary>
        /// Shown on the top row as "name (orientation widthxheight)".
        /// </summary>
        public void SetPageInfo(string pageName, PageOrientation pageOrientation, int designWidth, int designHeight)
        {
            _pageName = pageName ?? "";
            _pageOrientation = pageOrientation;
            _designWidth = designWidth;
            _designHeight = designHeight;
            UpdateButtons();
        }

        /// <summary>
        /// Enables or disables the undo and redo buttons.
        /// </summary>
        public void SetUndoRedoInfo(bool bCanUndo, bool bCanRedo)
        {
            _bCanUndo = bCanUndo;
            _bCanRedo = bCanRedo;
            UpdateButtons();
        }

        /// <summary>
        /// bMuted is true while audio is muted; it picks the audio button's glyph.
        /// </summary>
        public void SetAudioState(bool bMuted)
        {
            _bAudioMuted = bMuted;
            UpdateButtons();
        }

        /// <summary>
        /// Picks the fullscreen button's glyph: compress while fullscreen, expand otherwise.
        /// </summary>
        public void SetFullscreenState(bool bIsFullscreen)
        {
            _bIsFullscreen = bIsFullscreen;
            UpdateButtons();
        }

        /// <summary>
        /// Takes the new canvas size (scaled pixels): the bar becomes as wide as the canvas and is
        /// laid out again. With bMoveToBottom it is also moved back to the bottom edge; otherwise
        /// it keeps its place and the editor moves it back inside the canvas if needed.
        /// </summary>
        public void ApplyCanvasSizeChanges(int canvasWidth, int canvasHeight, bool bMoveToBottom)
        {
            _canvasSize = new SKSize(canvasWidth, canvasHeight);

            SetBase_Size(canvasWidth, EditorBarHeight * 2);

            if (bMoveToBottom)
            {
                SetBase_Location(0, canvasHeight / 2 - EditorBarHeight);
            }

            CreateComponentLayout();
        }

        #endregion

        #region ILayoutEntity

        /// <summary>
        /// Handled (true) for any click on a button; only an enabled button raises OnClick. A click
        /// elsewhere on the bar is not handled.
        /// </summary>
        public override bool HandleClick(int clickX, int clickY)
        {
            foreach (var button in _buttons)
            {
                if (button.Rect.Contains(clickX, clickY))
                {
                    if (button.IsEnabled)
                    {
                        OnClick?.Invoke(this, new EditorBarClickEventArgs(button.Function, clickX, clickY));
                    }
                    return true;
                }
            }

            return base.HandleClick(clickX, clickY);
        }

        /// <summary>
        /// The bar shows editor state only, so telemetry resets and updates leave it as it is.
        /// </summary>
        public void Reset()
        {
        }

        public void Update(Telemetry telemetry)
        {
        }

        /// <summary>
        /// Drawing at the bar's own position also records the area MouseInRegion tests.
        /// </summary>
        public void Render(RenderLayoutSkiaCanvasRendererBase canvas)
        {
            if (IsHidden)
                return;

            Render(canvas, X, Y);
        }

        #endregion

        /// <summary>
        /// One button: its area relative to the bar, a background, a FontAwesome glyph and an
        /// optional label under the glyph. A disabled button is drawn faded.
        /// </summary>
        private class EditorBarButton
        {
            private TextEntity _glyph;
            private TextEntity _label;
            private SKColor _textColor;

            public EditorBarFunction Function { get; private set; }

            public SKRect Rect { get; private set; }

            public bool IsEnabled { get; private set; } = true;

            public List<ILayoutEntity> Elements { get; private set; }

            /// <summary>
            /// With a label font size of 0 the glyph fills the button; otherwise the glyph takes
            /// the upper 60% and the label the rest.
            /// </summary>
            public EditorBarButton(EditorBarFunction function, SKRect rect, string glyphFont, float glyphFontSize, float labelFontSize, SKColor textColor)
            {
                Function = function;
                Rect = rect;
                _textColor = textColor;

                float glyphHeight = labelFontSize > 0 ? rect.Height * 0.6f : rect.Height;

                _glyph = new TextEntity(rect.Left, rect.Top, rect.Width, glyphHeight, 1f, glyphFont, glyphFontSize, AlignmentMethods.Center, true);
                _label = new TextEntity(rect.Left, rect.Top + glyphHeight, rect.Width, rect.Height - glyphHeight, 1f, TextFontTypes.Default, labelFontSize > 0 ? labelFontSize : 1, AlignmentMethods.Center, true);
                _label.IsHidden = labelFontSize <= 0;

                Elements = new List<ILayoutEntity>
                {
                    new BackgroundEntity(rect.Left, rect.Top, rect.Width, rect.Height, Skins.EditorBar_BG_Button),
                    _glyph,
                    _label,
                };
            }

            public void Set(string glyph, string label, bool bEnabled)
            {
                IsEnabled = bEnabled;

                var color = bEnabled ? _textColor : _textColor.WithAlpha(80);

                _glyph.Value = glyph;
                _glyph.TextColor = color;
                _label.Value = label;
                _label.TextColor = color;
            }
        }
    }
}
