using Microsoft.Xna.Framework;

namespace AAITD.States
{
    /// <summary>
    /// A menu entry: MenuState draws the visible ones and presses the active one on Enter.
    /// </summary>
    public class Button
    {
        public delegate void PressEventHandler();

        public bool isActive;
        public string displayName;
        public Vector2 position;
        public PressEventHandler onButtonPress;
        public bool visible;

        public Button(bool isActive, string displayName, Vector2 position, PressEventHandler onButtonPress, bool visible)
        {
            this.isActive = isActive;
            this.displayName = displayName;
            this.position = position;
            this.onButtonPress = onButtonPress;
            this.visible = visible;
        }
    }
}
