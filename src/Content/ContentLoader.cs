using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;

using AAITD.Components;
using AAITD.Graphics;

using ContentExtensions.Models;

namespace AAITD.Content
{
    //Loads content in compliance with new pipeline.
    public static class ContentLoader
    {
        static ContentManager loader;
        static IServiceProvider prov;

        //Initializes the Loader with a service provider;
        public static void Initialize(IServiceProvider xnadevice)
        {
            // Every path handed to the Get methods is relative to the "Content" root.
            loader = new ContentManager(xnadevice, "Content");
            prov = xnadevice;
        }

        //Loads from an Metadata url the texture, size, and origin of an object.
        public static GraphicsInfo GetImageWithMetadata(string metapath)
        {
            ImageMetadata met = loader.Load<ImageMetadata>(metapath);
            // The alias is stored here on every load, so a later metadata file that reuses an
            // alias replaces the earlier path.
            AliasLookup[met.Alias] = met.Path;
            // Draws by frame index when the metadata asks for generated frame indices, otherwise
            // as one whole texture.
            GraphicsInfo info = new GraphicsInfo()
            {
                drawMode = met.GenFrameIndicies ? DrawMode.FrameIndicies : DrawMode.SingleTexture,
                frameSize = met.FrameSize,
                origin = met.Origin,
                textureName = met.Alias,
                texture = loader.Load<Texture2D>(met.Path)
            };
            return info;
        }
        //Using the Path, loads a causal Texture.
        public static Texture2D GetTexture(String path)
        {
            return loader.Load<Texture2D>(path);
        }

        //Load a sound effect from a path. Path be like "Content/Sound/Pow.wav", path be "Sound/Pow".
        public static SoundEffect GetSound(String path)
        {
            return loader.Load<SoundEffect>(path);
        }

        //Load a Song from a path.
        public static Song GetSong(String path)
        {
            return loader.Load<Song>(path);
        }

        //Obsolete. Prefer GetImageWithMetadata.
        public static GraphicsInfo GetGraphicsInfo(String path)
        {
            GraphicsInfo info = new GraphicsInfo()
            {
                drawMode = DrawMode.SingleTexture,
                texture = loader.Load<Texture2D>(path)
            };
            // The origin is the texture centre, e.g. a 64x32 texture gets (32, 16).
            info.origin = new Vector2(info.texture.Width / 2f, info.texture.Height / 2f);
            return info;
        }

        //Load a font from a path.
        public static SpriteFont GetFont(String path)
        {
            return loader.Load<SpriteFont>(path);
        }

        //Experimental : Clears out any loaded content when called.
        public static void Dispose()
        {
            // Everything this manager loaded is disposed, so textures, sounds and fonts fetched
            // earlier must not be used after this call.
            loader.Dispose();
            // A new manager is built from the saved provider so later Get calls still work.
            loader = new ContentManager(prov, "Content");
        }

        //Keeps track of mapings from alias to paths.
        private static Dictionary<String, String> AliasLookup = new Dictionary<string, string>();
    }
}
