using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;

using AAITD;
using AAITD.Components;

namespace AAITD.Components
{
    /// <summary>
    /// Parent-child transform node; a parent's global values feed each child's in Recalculate.
    /// </summary>
    public class TransformationComponent : ObjectComponent
    {
        Vector2 rpos;
        Vector2 gpos;

        protected Vector2 _globalPosition
        {
            get { return gpos; }
            set
            {
                // NaN is rejected on assignment so that a bad value fails here instead of
                // spreading down the child chain.
                if (float.IsNaN(value.X) || float.IsNaN(value.Y)) throw new Exception();
                gpos = value;
            }
        }

        
        public Vector2 RelativePosition 
        { get { return rpos; } 
            set
            {
                if (float.IsNaN(value.X) || float.IsNaN(value.Y)) throw new Exception();
                rpos = value;
            }
        }
        /// <summary>
        /// Relative rotation from parent in radians.
        /// </summary>
        public float RelativeRotation = 0;
        public Vector2 RelativeScale = Vector2.One;

        public Vector2 GlobalPosition { get { return _globalPosition; } }
        /// <summary>
        /// Global rotation in radians. Combined rotation of parents.
        /// </summary>
        protected float _globalRotation;

        public float GlobalRotation { get { return _globalRotation; } }
        protected Vector2 _globalScale = Vector2.One;
        public Vector2 GlobalScale
        {
            get
            {
                return _globalScale;
            }
        }

        public Vector2 GlobalHeading { get { return Util.ConstructVector(GlobalRotation - MathHelper.PiOver2); } }

        public TransformationComponent Parent;

        /// <summary>
        /// A node's children are run through the transformation chain after it is, but before rendering.
        /// Mainly used for attachments.  Think of StaticSprites, which do not compute their own transform stuff,
        /// But have their transformation set by their parent.  
        /// I.E. - A drive flare on a ship has its transformation calculated by the ship.  It does its rendering
        /// in global space, but its transform is set by the parent.
        /// </summary>
        public bool Static = false;
        public bool DisableParentRotation = false;
        public List<TransformationComponent> Children = new List<TransformationComponent>();

        public TransformationComponent() { }
        public TransformationComponent(Vector2 position, float rotation)
        {
            RelativePosition = position;
            RelativeRotation = rotation;           
        }
        public TransformationComponent(Vector2 position, float rotation, TransformationComponent parent)
        {
            RelativePosition = position;
            RelativeRotation = rotation;                        
            Parent = parent;
            // AddAsChild also sets Parent and recalculates the parent, so both the link and the
            // first globals come from here.
            Parent.AddAsChild(this);
        }
        public TransformationComponent(Vector2 position, float rotation, Vector2 scale, TransformationComponent parent)
        {
            RelativePosition = position;
            RelativeRotation = rotation;
            RelativeScale = scale;
            Parent = parent;
            Parent.AddAsChild(this);
        }
        public TransformationComponent(Vector2 position, float rotation, Vector2 scale)
        {
            RelativePosition = position;
            RelativeRotation = rotation;
            RelativeScale = scale;            
        }

        public virtual void Recalculate(float elapsed = 0)
        {
            // A static node returns before touching its globals or recursing, so its children are
            // not recalculated through it either.
            if (Static) return;
            // Scales the relative offset by the parent's global scale, rotates it by the parent's
            // global rotation and adds the parent's position.
            Vector2 snapshot = RelativePosition;
            
            //Recompute my scale, rotation, and position
            //based on my parent's position.
            if (Parent != null)
            {
                // With DisableParentRotation the node keeps its own absolute rotation, but its
                // position still rotates around the parent.
                if (DisableParentRotation) _globalRotation = RelativeRotation;
                else _globalRotation = Parent.GlobalRotation + RelativeRotation;
                _globalScale.X = Parent.GlobalScale.X * RelativeScale.X;
                _globalScale.Y = Parent.GlobalScale.Y * RelativeScale.Y;
                _globalPosition = new Vector2(
                (float)Math.Cos(-Parent.GlobalRotation) * Parent.GlobalScale.X * snapshot.X + (float)Math.Sin(-Parent.GlobalRotation) * Parent.GlobalScale.Y * snapshot.Y + Parent.GlobalPosition.X,
                -(float)Math.Sin(-Parent.GlobalRotation) * Parent.GlobalScale.X * snapshot.X + (float)Math.Cos(-Parent.GlobalRotation) * Parent.GlobalScale.Y * snapshot.Y + Parent.GlobalPosition.Y);
            }
            else
            {
                _globalRotation = RelativeRotation;
                _globalScale = RelativeScale;
                _globalPosition = snapshot;                
            }
            
            // Children run after this node's globals are set, because they read them.
            foreach (TransformationComponent node in Children)
            {
                node.Recalculate(elapsed);
            }
        }

        /// <summary>
        /// No parent XForm that can be used for smallest nodes on parent chain.
        /// </summary>
        public static readonly TransformationComponent NoXForm = new TransformationComponent(Vector2.Zero, 0);
        /// <summary>
        /// Scale, then rotate, then translate, in the row-vector order XNA uses.
        /// </summary>
        public void GetMatrixTransform(out Matrix result)
        {            
            Vector2 scale = GlobalScale;
            float rot = GlobalRotation;
            Vector2 pos = GlobalPosition;
            result =
            Matrix.CreateScale(scale.X, scale.Y, 1) *
            Matrix.CreateRotationZ(rot) *
            Matrix.CreateTranslation(pos.X, pos.Y, 0);


        }
        public void AddAsChild(TransformationComponent node)
        {
            node.Parent = this;
            Children.Add(node);
            // Recalculates the whole subtree, so the new child gets valid globals at once.
            Recalculate(0);
        }
        public void RemoveChild(TransformationComponent node)
        {
            // The detached node keeps its last global values until its own Recalculate runs again.
            node.Parent = null;
            Children.Remove(node);
        }


    }
    public enum DrawMode
    {
        SingleTexture = 0,
        Animation = 1,
        Multisheet = 2,
        FrameIndicies = 3
    }
    public enum Facing
    {
        right = 1,
        left = -1
    }
}
