using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using CyviLix;

namespace AirportAnarchy
{
    /// <summary>
    /// The shared interface art, loaded once from content.
    /// </summary>
    static class Sprites
    {
        public static Texture2D dot;
        public static Texture2D passengersLoaded;

        public static Sprite airplaneOffscreen, cover600, cover720, settings, bar, pointer, tick, menu_select,
            x_button, y_button, start_button, back_button, transparentgrey, uibox, uiscorebox, dpad,
            bottombar, tipbox;

        public static void Load(ContentManager cm)
        {
            dot = cm.Load<Texture2D>("dot");
            passengersLoaded = cm.Load<Texture2D>("ui/passengersloaded");

            // Screens centred on (640, 360) behind everything.
            cover600 = Make(cm, "ui/cover600", 0.5f, 0.5f, CyviLixG.Layer_Background);
            cover720 = Make(cm, "ui/cover720", 0.5f, 0.5f, CyviLixG.Layer_Background);
            settings = Make(cm, "ui/settings", 0.5f, 0.5f, CyviLixG.Layer_Background);

            airplaneOffscreen = Make(cm, "ui/airplaneoffscreen", 0.5f, 0.5f, CyviLixG.Layer_UI);
            bar = Make(cm, "ui/bar", 0, 0, CyviLixG.Layer_UI);
            pointer = Make(cm, "ui/pointer", 0.5f, 0.5f, CyviLixG.Layer_Top);
            tick = Make(cm, "ui/tick", 0.5f, 0.5f, CyviLixG.Layer_Top);
            // Drawn at the top of a menu row, left of its text.
            menu_select = Make(cm, "ui/menu_select", 0.5f, 0, CyviLixG.Layer_Top);

            // Buttons sit in the gap that a "Press    to ..." text leaves, in front of the text.
            x_button = Make(cm, "ui/x_button", 0, 0, CyviLixG.Layer_Top + CyviLixG.Layer_Inc);
            y_button = Make(cm, "ui/y_button", 0, 0, CyviLixG.Layer_Top + CyviLixG.Layer_Inc);
            start_button = Make(cm, "ui/start_button", 0, 0, CyviLixG.Layer_Top + CyviLixG.Layer_Inc);
            back_button = Make(cm, "ui/back_button", 0, 0, CyviLixG.Layer_Top + CyviLixG.Layer_Inc);

            transparentgrey = Make(cm, "ui/transparentgrey", 0, 0, CyviLixG.Layer_Floater);

            // The panel's rows are centred on ui_topleft_x with their tops at the y given, behind
            // the panel's text.
            uibox = Make(cm, "ui/uibox", 0.5f, 0, CyviLixG.Layer_UI - CyviLixG.Layer_Inc);
            dpad = Make(cm, "ui/dpad", 0.5f, 0, CyviLixG.Layer_UI - CyviLixG.Layer_Inc);
            bottombar = Make(cm, "ui/bottombar", 0.5f, 0, CyviLixG.Layer_UI - CyviLixG.Layer_Inc);
            uiscorebox = Make(cm, "ui/uiscorebox", 0, 0, CyviLixG.Layer_UI - CyviLixG.Layer_Inc);
            tipbox = Make(cm, "ui/tipbox", 0.5f, 0.5f, CyviLixG.Layer_UI - CyviLixG.Layer_Inc);
        }

        /// <summary>
        /// A sprite whose origin is the given share of its width and height.
        /// </summary>
        static Sprite Make(ContentManager cm, string theAsset, float theOriginX, float theOriginY, float theDepth)
        {
            Sprite s = new Sprite();
            s.LoadContent(cm, theAsset);
            s.Origin = new Vector2(s.Width() * theOriginX, s.Height() * theOriginY);
            s.Depth = theDepth;
            return s;
        }
    }
}
