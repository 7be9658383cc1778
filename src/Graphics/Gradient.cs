/*
 * Maps a value in 0..1 to a color by linear interpolation between color stops; values outside the
 * range clamp to the end stops.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace AAITD.Graphics
{
	public class Gradient
	{
		public struct GradientStep
		{
			public float Position;
			public Color ColorStep;

			public GradientStep(float position, Color color)
			{
				this.Position = position;
				this.ColorStep = color;
			}
		}

		public GradientStep[] Steps;

		public Gradient(IEnumerable<GradientStep> steps)
		{
			var index = 0;
			Steps = new GradientStep[steps.Count()];
			foreach(var element in steps)
			{
				Steps[index++] = element;
			}
		}

		public Gradient(params Color[] steps)
		{
			// Spaces the stops evenly from 0 to 1, so three colors get positions 0, 0.5 and 1.
			var positionStep = 1.0f / (steps.Length - 1);
			Steps = new GradientStep[steps.Length];
			for (int i = 0; i < steps.Length; i++)
			{
				Steps[i] = new GradientStep(positionStep * i, steps[i]);
			}
		}

		public Color this[float f] { get { return GetColor(f); } }

		public Color GetColor(float f)
		{
			if (f <= 0.0f)
			{
				return Steps[0].ColorStep;
			}
			else if (f >= 1.0f)
			{
				return Steps[Steps.Length - 1].ColorStep;
			}
			else
			{
				for (int i = 0; i < Steps.Length; i++)
				{
					var currentStep = Steps[i];
					// Finds the segment whose start is at or below f and whose end is above it, so
					// stops are expected in ascending order. With stops 0, 0.5 and 1 and f of
					// 0.75, i is 1 and interp is 0.5, halfway between the last two colors.
					if (f >= currentStep.Position && f < Steps[i + 1].Position)
					{
						var interp = (f - currentStep.Position) / (Steps[i + 1].Position - currentStep.Position);
						return Color.Lerp(currentStep.ColorStep, Steps[i + 1].ColorStep, interp);
					}
				}

				throw new InvalidOperationException("Should never happen");
			}
		}
	}
}
