// Stand-in for Rewired (input): one Player whose actions are the simulated UnityEngine.Input buttons and axes of the same name.
using System.Collections.Generic;
using UnityEngine;

namespace Rewired
{
	public enum ControllerType { Keyboard, Joystick }

	public class Controller
	{
		public readonly ControllerType type;
		public readonly string name;
		internal Controller(ControllerType type, string name) { this.type = type; this.name = name; }
	}

	public static class ReInput
	{
		public static readonly PlayerHelper players = new PlayerHelper();

		public sealed class PlayerHelper
		{
			readonly Player player = new Player();
			public Player GetPlayer(int playerId) => player;
		}
	}

	public sealed class Player
	{
		// The axes that also act as buttons for GetAnyButtonDown (positive) and GetAnyNegativeButtonDown (negative).
		static readonly string[] axisNames = { "Horizontal", "Vertical" };
		readonly float[] axes = new float[2], lastAxes = new float[2];
		int axesFrame = -1;

		public readonly ControllerHelper controllers = new ControllerHelper();

		internal Player() { Engine.OnReset += () => { axesFrame = -1; axes[0] = axes[1] = 0f; }; }

		public bool GetButtonDown(string actionName) => Input.GetButtonDown(actionName);
		public bool GetButtonUp(string actionName) => Input.GetButtonUp(actionName);
		public float GetAxis(string actionName) => Input.GetAxis(actionName);
		public bool GetAnyButtonDown() => Input.anyKeyDown || AxisPressed(1f);
		public bool GetAnyNegativeButtonDown() => AxisPressed(-1f);

		// An axis is pressed as a button when it passes 0.5 in the given direction since the frame it was last read.
		bool AxisPressed(float sign)
		{
			if (axesFrame != Time.frameCount)
			{
				axesFrame = Time.frameCount;
				for (int i = 0; i < axes.Length; i++) { lastAxes[i] = axes[i]; axes[i] = Input.GetAxis(axisNames[i]); }
			}
			for (int i = 0; i < axes.Length; i++) if (axes[i] * sign >= 0.5f && lastAxes[i] * sign < 0.5f) return true;
			return false;
		}

		// The keyboard is the one controller: joysticks are not simulated.
		public sealed class ControllerHelper
		{
			public readonly Controller Keyboard = new Controller(ControllerType.Keyboard, "Keyboard");
			public readonly IList<Controller> Joysticks = new Controller[0];
			public int joystickCount => Joysticks.Count;
			public Controller GetLastActiveController() => Keyboard;
		}
	}
}
