/*
 * Plain data describing how to draw an object; XML serialization skips the texture but keeps its
 * name, draw mode, origin and frame size.
 */
using Microsoft.Xna.Framework;
using System;
using System.Xml.Serialization;
using Microsoft.Xna.Framework.Graphics;

using AAITD.Components;

namespace AAITD.Graphics
{
    public class GraphicsInfo
    {
        [XmlIgnore]
        public Texture2D texture;
        public String textureName;
        public DrawMode drawMode;
        public Vector2 origin;
        public Point frameSize;
    }
}
