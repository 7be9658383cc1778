/*
 * Simulates one object's motion on each Update. Pending Force and Torque become velocity,
 * acceleration is integrated over elapsed time, speed and spin are clamped, and the result moves
 * the object's Transform in world space. Adding the component registers its container with the
 * shared PhysicsWorld, and removing it unregisters it. Collide tests a sphere or a ray first
 * against one bounding circle around Position, then against GlobalCompositeCollider, which Update
 * rebuilds from RelativeCompCollider only while EnableCompositeCollider is set.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using AAITD.Content;
using AAITD.Physics;
using AAITD.Objects;
using System;
using System.Collections.Generic;
using System.Linq;

namespace AAITD.Components
{
	public delegate void ObjectCollisionHandler(Object2D other, Vector2 pt);

	public class PhysicsComponent : ObjectComponent
	{
		public static bool EnableImplicitIntegration = false;

		/// <summary>
		/// Read and written in world space; under a parent the value is stored relative to it.
		/// </summary>
		public Vector2 Position
		{
			get { return Transform.GlobalPosition; }
			set
			{
				Matrix parent = Matrix.Identity;
				if (Transform.Parent != null) Transform.Parent.GetMatrixTransform(out parent);
				// Inverting the parent matrix turns the world-space value into the parent-relative
				// one the Transform stores; with no parent the identity leaves it unchanged.
				Transform.RelativePosition = Vector2.Transform(value, Matrix.Invert(parent));
			}
		}
		public Vector2 PreviousPosition;
		Vector2 _velocity;
		/// <summary>
		/// Throws when the X component is NaN; Y is not checked.
		/// </summary>
		public Vector2 Velocity { get { return _velocity; } set { if (float.IsNaN(value.X)) throw new Exception(); _velocity = value; } }
		public Vector2 Accelleration;
		public Vector2 Force;

		/// <summary>
		/// Subtracts the parent's global rotation unless there is no parent or parent rotation is
		/// disabled, so the stored relative rotation corresponds to the world value assigned.
		/// </summary>
		public float Rotation { get { return Transform.GlobalRotation; } set { Transform.RelativeRotation = value - (Transform.Parent == null || Transform.DisableParentRotation ? 0 : Transform.Parent.GlobalRotation); } }
		public float PreviousRotation;

		public float AngularVelocity;
		public float AngularAccelleration;

		public float Mass = 1.0f;

		public float Torque;
		public float AngularTensor = 1.0f;

		public float SpeedCap = 1000f;
		public float AngularVelocityCap = 1.5f;
		
		public long CollisionMask = 1;
		public float Elasticity = 1.0f;
		public float BoundingRadius = 0.0f;

		public bool EnableCompositeCollider = false;
		public List<BoundingSphere> RelativeCompCollider = new List<BoundingSphere>();
		public List<BoundingSphere> GlobalCompositeCollider = new List<BoundingSphere>();

		public bool Dynamic = true;
		public bool Colliding;
		public bool Collidable = true;

		public ObjectCollisionHandler ObjectCollisionDetected;

		PhysicsWorld World;

		public PhysicsComponent(PhysicsWorld world)
		{
			World = world;
		}
		public override void Update(float elapsed)
		{
			if (Dynamic)
			{
				// Force and Torque are not scaled by elapsed: each becomes a one-time change in
				// velocity, divided by Mass or AngularTensor, and is then zeroed so it acts once;
				// a non-dynamic object keeps any pending force.
				Velocity += Force / Mass;
				AngularVelocity += Torque / AngularTensor;

				Force = Vector2.Zero;
				Torque = 0.0f;
			}
			if (EnableCompositeCollider)
			{
				var transform = Matrix.Identity;
				Transform.GetMatrixTransform(out transform);

				// Rebuilt each update from RelativeCompCollider moved by the current transform;
				// while the flag is off the list keeps its last contents, which start empty.
				GlobalCompositeCollider.Clear();
				foreach (var element in RelativeCompCollider)
				{
					var transformed = Vector3.Transform(element.Center, transform);
					GlobalCompositeCollider.Add(new BoundingSphere(transformed, element.Radius));
				}
			}

			Velocity += Accelleration * elapsed;
			AngularVelocity += AngularAccelleration * elapsed;
			
			// Clamps speed but keeps direction: velocity (3000, 4000) has length 5000, and capped
			// to the default 1000 it becomes (600, 800).
			var magnitude = Math.Min(Velocity.Length(), SpeedCap);
			var direction = Velocity;
			if (direction != Vector2.Zero && magnitude != 0.0f)
			{
				direction.Normalize();
				direction *= magnitude;
				if (float.IsNaN(direction.X))
					direction = Vector2.Zero;
			}
			
			var sign = Math.Sign(AngularVelocity);
			// Clamps the size of the spin and then restores its sign, so -2.0 becomes -1.5 with
			// the default cap.
			AngularVelocity = Math.Min(Math.Abs(AngularVelocity), AngularVelocityCap) * sign;

			Velocity = direction;

			var velocity = Velocity;
			var angularVelocity = AngularVelocity;

			if (EnableImplicitIntegration)
			{
				// PreviousPosition equals Position at the end of each Update, so this difference
				// is whatever displacement was applied to the object between updates.
				velocity += Position - PreviousPosition;
				angularVelocity += Rotation - PreviousRotation;
			}

			Position += velocity * elapsed;
			Rotation += angularVelocity * elapsed;

			PreviousPosition = Position;
			PreviousRotation = Rotation;

			Colliding = false;
			base.Update(elapsed);
		}


		public override void OnAdd(Object2D container)
		{
			World.enabledObjects.Add(container);
			base.OnAdd(container);
		}
		public override void OnRemove()
		{
			ObjectCollisionDetected = null;
			World.enabledObjects.Remove(Container);
			base.OnRemove();
		}

		public override void DebugDraw(SpriteBatch batch, SpriteFont font)
		{
		}

		public bool Collide(BoundingSphere other, out Vector2 center)
		{
			var localTest = new BoundingSphere(Position.ToVector3(), BoundingRadius);
			// Center stays at positive infinity whenever the method returns false; with an empty
			// composite list, a broad-phase hit still returns false.
			center = new Vector2(float.PositiveInfinity);
			if (!localTest.Intersects(other))
				return false;

			foreach (var element in GlobalCompositeCollider)
			{
				if (element.Intersects(other))
				{
					center = ((element.Center + other.Center) / 2.0f).ToVector2();
					return true;
				}
			}

			return false;
		}

		public bool Collide(Ray other, float limit, out Vector2 center)
		{
			var localTest = new BoundingSphere(Position.ToVector3(), BoundingRadius);
			center = new Vector2(float.PositiveInfinity);
			// A miss gives a null distance, and a lifted comparison with null is false, so it is
			// rejected here; a hit point is the ray origin plus Direction times the hit distance.
			if (!(localTest.Intersects(other) <= limit))
				return false;

			foreach (var element in GlobalCompositeCollider)
			{
				if (element.Intersects(other) <= limit)
				{
					center = ((other.Position.ToVector2() + other.Direction.ToVector2() * element.Intersects(other).Value));
					return true;
				}
			}

			return false;
		}
	}
}
