/*
 * Represents a game object as a node in a tree, holding string-keyed components and a list of
 * child objects. Position, rotation, scale and color are forwarded to the Transform and Graphics
 * components. Update runs Physics, then recomputes the Transform, then updates the other
 * components, and then recurses into the children. Draw and DebugDraw pass the sprite batch to the
 * components and children in the same way. AddChild and RemoveChild keep the parent link, the
 * transform hierarchy and the child list in step.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using AAITD.Components;
using AAITD.Content;
using AAITD.Physics;

namespace AAITD.Objects
{
	public class Object2D
	{
		private Dictionary<string, ObjectComponent> Components;
		public List<Object2D> Children;
		/// <summary>
		/// Shared across all instances; the pre-increment in the constructor gives the first object
		/// ID 1, the second 2, and so on.
		/// </summary>
		private static int _IDs = 0;
		public int ID { get; private set; }

		public Vector2 Position
		{
			get { return Transform.GlobalPosition; }
			set
			{
				// Recalculate(0) is called straight away so the getter's GlobalPosition reflects
				// the new value before the next Update.
				Transform.RelativePosition = value;
				Transform.Recalculate(0);
			}
		}
		public float Rotation
		{
			get { return Transform.GlobalRotation; }
			set
			{
				Transform.RelativeRotation = value;
				Transform.Recalculate(0);
			}
		}
		public Vector2 Scale
		{
			get { return Transform.GlobalScale; }
			set
			{
				Transform.RelativeScale = value;
				Transform.Recalculate(0);
			}
		}
		public Color Color { get { return Graphics.color; } set { Graphics.color = value; } }

		public Object2D Parent { get; set; }
		/// <summary>
		/// Walks up to the root object, so a child counts as a player when the top of its tree has
		/// a "PlayerController" component.
		/// </summary>
		public bool IsPlayer { get { return ( Parent == null ) ? Components.ContainsKey("PlayerController") : Parent.IsPlayer; } }

		public TransformationComponent Transform
		{
			get { return GetComponent("Transform") as TransformationComponent; }
			set { SetComponent("Transform", value); }
		}
		public GraphicsComponent Graphics
		{
			get { return GetComponent("Graphics") as GraphicsComponent; }
			set { SetComponent("Graphics", value); }
		}
		public PhysicsComponent Physics
		{
			get { return GetComponent("Physics") as PhysicsComponent; }
			set { SetComponent("Physics", value); }
		}
		public ScriptComponent Scripting
		{
			get { return GetComponent("Scripting") as ScriptComponent; }
			set { SetComponent("Scripting", value); }
		}

		public Object2D()
		{
			this.ID = ++_IDs;
			// Must be created before the Transform and Scripting setters run, because they store
			// into this dictionary through SetComponent.
			Components = new Dictionary<string, ObjectComponent>();
			Children = new List<Object2D>();
			Transform = new TransformationComponent();
			Scripting = new ScriptComponent(this);
		}
		public Object2D(Vector2 position, string texture) : this()
		{
			Transform.RelativePosition = position;
			Transform.Recalculate(0);

			Graphics = new GraphicsComponent(ContentLoader.GetTexture(texture));
		}

		public virtual void Update(float elapsed)
		{
			// Physics runs before the Transform recalculation so that this frame's movement is
			// included in the global values the other components and children read.
			if (Physics != null) Physics.Update(elapsed);
			if (Transform != null) Transform.Recalculate(elapsed);

			foreach(ObjectComponent oc in Components.Values)
			{
				if ( oc != Physics && oc != Transform )
				{
					oc.Update(elapsed);
				}
			}
			// Children update after their parent, so they see the parent's recalculated transform.
			foreach (Object2D o in Children)
			{
				o.Update(elapsed);
			}
		}

		public virtual void Draw(SpriteBatch s)
		{
			if (Graphics != null) { Graphics.Draw(s); }
			foreach (ObjectComponent oc in Components.Values)
			{
				oc.Draw(s);
			}
			foreach (Object2D o in Children)
			{
				o.Draw(s);
			}
		}

		public virtual void DebugDraw(SpriteBatch s, SpriteFont f)
		{
			foreach (ObjectComponent oc in Components.Values)
			{
				oc.DebugDraw(s, f);
			}
		}

		public void AddChild(Object2D item)
		{
			item.Parent = this;
			// Links the child's transform under this one so its global values are derived from
			// this object's.
			Transform.AddAsChild(item.Transform);
			Children.Add(item);
		}
		public void RemoveChild(Object2D item)
		{
			item.Parent = null;
			Transform.RemoveChild(item.Transform);
			Children.Remove(item);
		}

		public ObjectComponent GetComponent(string name)
		{
			// Returns null when no component is stored under the name, which is why Update and
			// Draw check Physics and Graphics for null.
			if (Components.ContainsKey(name)) return Components[name];
			else return null;
		}
		public void SetComponent(string name, ObjectComponent value)
		{
			if (Components.ContainsKey(name)) Components[name] = value;
			else Components.Add(name, value);

			// OnAdd is called both when a name is new and when an existing entry is replaced.
			value.OnAdd(this);
		}
		public void RemoveComponent(string name)
		{
			if (Components.ContainsKey(name)) 
			{ 
				Components[name].OnRemove(); 
				Components.Remove(name); 
			}
		}
	}
}
