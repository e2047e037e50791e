/*
 * Turns the output activations of a NEAT network into the companion's virtual controls, the way
 * Companion.RespondToEnemy and TargetClosest3 do for the back-propagation network. ReadOutputs
 * keeps a copy of the activations after each network pass, and SetController applies the last
 * copy to a VirtualController every frame:
 *   outputs 0-3  the keypad (Left, Right, Up, Down),
 *   output 4     fire (button 5),
 *   the mouse block, which starts at mouseStart (5) and holds mouseCount (2) outputs: aim left and
 *                aim right, which choose the sign of the horizontal mouse move while its size and
 *                the vertical move follow the offset to the closest enemy.
 * An output counts as on above 0.5. NEAT outputs come from Global.FSigmoid and lie in (0, 1), so
 * 0.5 is where a node with no input sits; the BP network rounds its sigmoid and checks >= 1,
 * which is the same split.
 */
using System.Collections.Generic;
using UnityEngine;
using pritatia.game;

namespace pritatia.NEAT
{
    /// <summary>
    /// Maps a NEAT phenotype's outputs onto a VirtualController: keypad, fire and mouse aim.
    /// </summary>
    public class NetworkOutput
    {
        /// <summary>
        /// Activation above which an output counts as on: the sigmoid of a zero sum, so an output
        /// with no net input presses nothing.
        /// </summary>
        private const float threshold = 0.5f;
        /// <summary>
        /// Outputs 0 to 3 drive the keypad, in ButtonType order (Left, Right, Up, Down).
        /// </summary>
        private const int keypadOutputs = 4;
        /// <summary>
        /// The output that fires, as output 4 does for the BP companion.
        /// </summary>
        private const int fireOutput = 4;
        /// <summary>
        /// Controller button read by CompanionNEAT.ShootInput.
        /// </summary>
        private const int fireButton = 5;
        /// <summary>
        /// Index of the first mouse output (aim left); the next one is aim right.
        /// </summary>
        private int mouseStart;
        /// <summary>
        /// Number of mouse outputs.
        /// </summary>
        private int mouseCount;
        /// <summary>
        /// Activations copied by the last ReadOutputs; all 0 (off) until then.
        /// </summary>
        private float[] outputs;

        /* Constructors */

        /// <summary>
        /// A mapping for a network with _outputCount outputs whose mouse outputs are the
        /// _mouseCount outputs starting at _mouseStart (the companions use 7, 5 and 2).
        /// </summary>
        public NetworkOutput(int _outputCount, int _mouseStart, int _mouseCount)
        {
            mouseStart = _mouseStart;
            mouseCount = _mouseCount;
            outputs = new float[_outputCount];
        }

        /* Functions */

        /// <summary>
        /// Copies the activations of the phenotype's output nodes. The first outputCount are kept
        /// for SetController; all of them are written to _copy (replacing its contents) so callers
        /// can inspect them.
        /// </summary>
        public void ReadOutputs(List<NNode> _outputs, ref List<float> _copy)
        {
            _copy.Clear();
            for (int i = 0; i < _outputs.Count; i++)
            {
                // GetActivation is 0 until the node has been activated once.
                float activation = _outputs[i].GetActivation;
                _copy.Add(activation);

                if (i < outputs.Length)
                    outputs[i] = activation;
            }
        }

        /// <summary>
        /// Applies the last outputs read to _controller. _aimDistance is the companion's signed
        /// offset from its line of fire to the closest enemy (CompanionNEAT.GetDistance), zero
        /// when no enemy is in view.
        /// </summary>
        public void SetController(ref VirtualController _controller, Vector2 _aimDistance)
        {
            SetKeypad(_controller);
            SetFire(_controller);
            SetAim(_controller, _aimDistance);
        }

        /// <summary>
        /// The keypad bools that VirtualController.HandleKeypadInput turns into button states.
        /// </summary>
        private void SetKeypad(VirtualController _controller)
        {
            bool[] keys = new bool[keypadOutputs];
            for (int i = 0; i < keypadOutputs; i++)
            {
                keys[i] = IsOn(i);
            }
            _controller.KeypadInput = keys;
        }

        /// <summary>
        /// Fire button, as Companion.RespondToEnemy: pressed while the output is on (so that
        /// CompanionNEAT.ShootInput fires), released otherwise; VirtualController.LateUpdate then
        /// returns it to Neutral.
        /// </summary>
        private void SetFire(VirtualController _controller)
        {
            if (IsOn(fireOutput))
                _controller.PressButton(fireButton);
            else
                _controller.ReleaseButton(fireButton);
        }

        /// <summary>
        /// Mouse aim, as Companion.TargetClosest3: the aim-left output (left wins if both are on)
        /// or the aim-right output sets the sign of the horizontal move, and with neither on it
        /// follows the side the enemy is on; the size of the move is the horizontal offset, and
        /// the vertical move always follows the vertical offset. With no enemy in view the offset
        /// is zero and the mouse is not moved.
        /// </summary>
        private void SetAim(VirtualController _controller, Vector2 _aimDistance)
        {
            if (mouseCount <= 0 || (_aimDistance.x == 0f && _aimDistance.y == 0f))
                return;

            bool aimLeft = IsOn(mouseStart);
            bool aimRight = mouseCount > 1 && IsOn(mouseStart + 1);

            RelativeDirX dirX;
            if (_aimDistance.x == 0f)
                dirX = RelativeDirX.NULL;
            else if (aimLeft)
                dirX = RelativeDirX.Left;
            else if (aimRight)
                dirX = RelativeDirX.Right;
            else
                dirX = _aimDistance.x < 0f ? RelativeDirX.Left : RelativeDirX.Right;

            RelativeDirY dirY;
            if (_aimDistance.y > 0f)
                dirY = RelativeDirY.Up;
            else if (_aimDistance.y < 0f)
                dirY = RelativeDirY.Down;
            else
                dirY = RelativeDirY.NULL;

            // MoveMouse applies the sign from the moves, so the speeds are the offset's sizes
            // (GetDistance has already doubled them, as TargetClosest3 does).
            Vector2 speed = new Vector2(Mathf.Abs(_aimDistance.x), Mathf.Abs(_aimDistance.y));
            _controller.Mouse.MoveMouse(MouseMoveConversions.Convert(dirX), MouseMoveConversions.Convert(dirY), false, speed);
        }

        /// <summary>
        /// True when output _index exists and its last activation is above the threshold.
        /// </summary>
        private bool IsOn(int _index)
        {
            return _index >= 0 && _index < outputs.Length && outputs[_index] > threshold;
        }
    }
}
