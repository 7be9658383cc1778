/*
 * Plain data holder: public fields for an image's path, alias, origin, frame size and two boolean
 * flags.
 */
using Microsoft.Xna.Framework;

namespace ContentExtensions.Models
{
    public class ImageMetadata
    {
        public string Path;
        public string Alias;
        public Vector2 Origin;
        public Point FrameSize;
        public bool Animation;
        public bool GenFrameIndicies;
        public ImageMetadata()
        {
        }
    }
}
