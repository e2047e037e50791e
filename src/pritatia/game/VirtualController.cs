/*
 * Simulates a gamepad for an agent: callers set four direction flags in KeypadInput, and each
 * Update turns them into per-button states through PressButton and ReleaseButton, then times how
 * long opposing directions stay held. A held button becomes Pressed or Down depending on its
 * prevButtons entry, and becomes Released when its input stops. LateUpdate then turns Released
 * back into Neutral for the next frame. VirtualKeypad reads these states to build an axis vector,
 * and Deadlock reports when the conflict timer passes three seconds. Initialise must run first,
 * because it fills the button list and the UI images that the other methods index.
 */
using pritatia.NEAT;
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

namespace pritatia.game
{
    public class VirtualController
    {
        #region VARIABLES

        //_______________CONTROL_TYPES______________________________
        //_control_types_deal_with_different_ways_to_carry_out_movement

        //__________________BUTTON_CONCEPT_INFLUENCES______________________
        //button_state_starts_as_neutral_and_awaits_for_any_input
        //once_input_is_detected_button_becomes_pressed,_a_short_time_later_it_will_become_down
        //when_input_finishes,_the_state_becomes_released,_a_frame_after_it_becomes_neutral_again

        private const int actions = 6;          //number_of_available_actions

        private ControlType controlType;        //control_type_for_deciding_character_movement
        private float sensitivity;              //how_quick_analog_stick_is_reacting
        /// <summary>
        /// Seconds of accumulated conflicting direction input; CheckDeadlock grows it and clears it
        /// to zero as soon as no conflict is held, and Deadlock turns true once it exceeds 3.
        /// </summary>
        public float deadlockCheck;             //check_to_see_controller_deadlock_after_period_of_time

        /// <summary>
        /// May be null; CheckDeadlock adds to its DeadlockedTime only when it is set.
        /// </summary>
        private CompanionNEAT companion;        //optional_companion_creature_variable_for_debugging_and_analytics

        #region BUTTON_STATES

        //________________BUTTON_VARIABLES___________________
        private List<ButtonState> buttons = new List<ButtonState>();      //list_of_buttons_for_character
        /// <summary>
        /// PressButton reads these states to choose between Pressed and Down; Initialise fills it
        /// as a copy of the starting Neutral states, and the property setter lets callers replace
        /// it.
        /// </summary>
        private List<ButtonState> prevButtons = new List<ButtonState>();  //logic_button_state_similar_to_Unity_primitive_GetKey
        /// <summary>
        /// Filled only outside group training, so every access to it sits behind the same
        /// Global.GroupTraining check.
        /// </summary>
        private List<Image> buttonUI = new List<Image>();                 //button_component_of_UI_to_be_set_active_or_reset

        #endregion

        #region VIRTUAL_GAMEPAD

        //__________________ANALOG_STICK_CONCEPT_INFLUENCES______________________
        //inputting_left,_calculates_a_resultant_vector_by_the_axis
        private Vector2 virtualAnalog = Vector2.zero;

        //__________________KEYPAD_CONCEPT_INFLUENCES______________________
        //every_button_can_either_be_pressed_or_not_pressed
        private bool[] keypadInput = new bool[4];
        //vector_of_virtual_keypad_based_on_horiz/vert_axis
        private Vector2 virtualKeypad = Vector2.zero;

        #endregion

        #region VIRTUAL_MOUSE

        //__________________MOUSE_CONCEPT_INFLUENCES______________________
        //mouse_moving_on_screen,_it_is_bipolar_so_it_can_go_in_either_+/-_only
        //mouse_screenVec_outputs_in_relation_to_position_on_screen
        private VirtualMouse mouse = new VirtualMouse();

        #endregion

        #endregion  //end_variables

        public VirtualController()
        {
        }

        #region INITIALISATION

        /// <summary>
        /// Initialise_Control,_is_ran_at_the_start_of_the_the_control_
        /// </summary>
        public void Initialise(GameObject buttonUIParent, CompanionNEAT _companion = null)
        {
            //_Create_Buttons
            mouse = new VirtualMouse(GameObject.Find("Marker"));
            // Creates one Neutral state per action, six in all, so button indices run from 0 to 5.
            for(int i = 0; i < actions; i++)
            {
                ButtonState state = ButtonState.Neutral;
                buttons.Add(state);

                // Expects the UI parent to have a child per action whose first child holds the
                // Image shown while that button is pressed.
                if (Global.GroupTraining == false && (buttonUIParent.transform.GetChild(i) != null))
                {
                    buttonUI.Add(buttonUIParent.transform.GetChild(i).GetChild(0).GetComponent<Image>());
                }
            }
            // Copying after the loop gives prevButtons six Neutral entries, so until prevButtons
            // is replaced, a press yields Pressed.
            prevButtons = new List<ButtonState>(buttons);
            virtualAnalog = Vector2.zero;

            //_Initialise_time_variables
            sensitivity = 0.2f;           //_influences_rotation_speed_for_virtual_analog

            //_Initialise_default_ControlType
            controlType = ControlType.Keypad;

            companion = _companion;
        }

        #endregion  // end_intialisation

        //__________________UPDATE____________________________
        //VirtualController_Updates_Every_Frame_(via_agent)
        public void Update()
        {
            // Keypad flags become button states before the deadlock check, which reads the same
            // flags.
            HandleKeypadInput();
            CheckDeadlock();

            if (Global.GroupTraining == false)
            {
                // The mouse marker visual is refreshed only outside group training, matching the
                // guard on the button UI.
                mouse.UpdateVisual();
            }
        }

        public void LateUpdate()
        {
            // Runs after Update each frame, so a Released state lasts one frame before returning
            // to Neutral.
            for (ButtonType type = ButtonType.Left; type < ButtonType.Total; type++)
            {
                if(buttons[(int)type] == ButtonState.Released)
                {
                    buttons[(int)type] = ButtonState.Neutral;
                }
            }
        }

        //__________________FUNCTIONS_________________
        #region INPUTS

        #region PRESSED

        //_____________________BUTTON_PRESSING_________________
        //_Conversion_between_buttonaction_and_button
        public void PressButton(int _button)
        {
            // A previous Neutral or Pressed gives Pressed, and a previous Down or Released gives
            // Down; for example, prevButtons[2] being Down makes buttons[2] Down.
            if (prevButtons[_button] == ButtonState.Neutral || prevButtons[_button] == ButtonState.Pressed)
            {
                buttons[_button] = ButtonState.Pressed;
            }
            else
            {
                buttons[_button] = ButtonState.Down;
            }

            // The highlight Image exists only outside group training, so enabling it must stay
            // under this guard.
            if (Global.GroupTraining == false)
            {
                buttonUI[_button].enabled = true;
            }
        }

        #endregion

        #region RELEASED

        //_______________________BUTTON_RELEASE___________________
        public void ReleaseButton(int _button)
        {
            // LateUpdate clears Released back to Neutral.
            buttons[_button] = ButtonState.Released;
            if (Global.GroupTraining == false)
            {
                buttonUI[_button].enabled = false;
            }
        }

        #endregion

        #endregion

        #region KEYPAD
        //__________________________________KEYPAD________________________________

        //__________________KEYPAD_BUTTON_MANAGER____________________
        //sets_desired_button_from_vector_custom_script_created_for_keypad
        public void HandleKeypadInput()
        {
            //_respond_to_simulated_keypad_controls
            for (ButtonType button = ButtonType.Left; button < ButtonType.Attack_One; button++)
            {
                // The loop covers the buttons before Attack_One, whose values index the four-entry
                // keypadInput, so they must stay below 4.
                if (keypadInput[(int)button])
                {
                    PressButton((int)button);
                }
                else
                {
                    // Only Neutral or Pressed buttons are released here; a Down button whose flag
                    // is off keeps its state, and an already Released one is left for LateUpdate.
                    if (buttons[(int)button] == ButtonState.Neutral || buttons[(int)button] == ButtonState.Pressed)
                    {
                        ReleaseButton((int)button);
                    }
                }
            }
        }

        //______________KEYPAD_EXCEPTIONS_______________
        //releasing_the_opposite_direction_of_the_pressed_button
        public void KeypadExceptions(ButtonType _button)
        {
            // Only the four direction values release their opposite; any other ButtonType falls
            // through the switch and does nothing.
            switch (_button)
            {
                case ButtonType.Left: { ReleaseButton((int)ButtonType.Right); break; }
                case ButtonType.Right: { ReleaseButton((int)ButtonType.Left); break; }
                case ButtonType.Up: { ReleaseButton((int)ButtonType.Down); break; }
                case ButtonType.Down: { ReleaseButton((int)ButtonType.Up); break; }
            }
        }

        #region ANALOG
        //__________________________________VIRTUAL_ANALOG_STICK________________________________
        //analog_vector2_value_will_be_outputted_based_on_key_pressed
        //_normalise_to_scope_of_-1_to_1_(Vec._range_for_most_joysticks)

        private void HandleAnalogInput(Vector2 _dir)
        {
            // Limits each component to between -1 and 1 first; for example, (2.5, -0.3) becomes
            // (1, -0.3).
            Vector2 vector = FixVectorScope(_dir);
            // A Lerp factor of 1 returns the clamped vector itself, so the stick moves straight to
            // it.
            virtualAnalog = Vector3.Lerp(virtualAnalog, vector, 1);
        }

        private Vector2 FixVectorScope(Vector2 _vec)
        {
            float[] vecComponents = new float[2] { _vec.x, _vec.y };
            for (int i = 0; i < vecComponents.Length; i++)
            {
                // Only components beyond ±1 change, and they are set to their sign rather than
                // rescaled, so the direction can shift: (3, 1.5) becomes (1, 1).
                if (Mathf.Abs(vecComponents[i]) > 1.0f)
                {
                    if (vecComponents[i] > 0)
                    {
                        vecComponents[i] = 1;
                    }
                    else
                    {
                        vecComponents[i] = -1;
                    }
                }
            }

            return new Vector2(vecComponents[0], vecComponents[1]);
        }

        #endregion 

        #endregion

        #region DEADLOCK

        //________________________________DEADLOCKING______________________________

        //Deadlock_is_funcion_made_to_see_if_input_is_being_inputted_for_too_long
        private void CheckDeadlock()
        {
            // locked ends the loop true only when all four flags are set; the first false flag
            // stops the loop and leaves it false.
            bool locked = false;
            // The frame time is what gets added to the deadlock timer; it is quartered below when
            // exactly three directions including an opposing pair are held.
            float delta = Time.deltaTime;

            //check_general
            //if_sidewards_&_forwards_&_backwards_&_sside_all_are_pressed
            foreach(bool keyBool in keypadInput)
            {
                if (keyBool == false)
                {
                    locked = false;
                    break;
                }
                else
                {
                    locked = true;
                }
            }

            //__________________START_CHECK______________________
            //_calculation
            if(locked == false)
            {
                //_check_master_deadlock
                if(keypadInput[(int)ButtonType.Left] == true && keypadInput[(int)ButtonType.Right] == true)
                {
                    // With Left and Right plus Up or Down, the added time is quartered, so at 0.02
                    // s frames the timer gains 0.005 per frame and Deadlock needs 12 seconds of
                    // such input instead of 3.
                    if(keypadInput[(int)ButtonType.Up] == true || keypadInput[(int)ButtonType.Down] == true)
                    {
                        //iterate_deadlock_counter
                        delta /= 4.0f;
                    }
                    // Left and Right together lock regardless of the vertical keys.
                    locked = true;
                }
                //_check_master_deadleock
                if (keypadInput[(int)ButtonType.Up] == true && keypadInput[(int)ButtonType.Down] == true)
                {
                    // Up and Down with one horizontal key also quarter the time; the two branches
                    // never both divide, since that would need all four keys, a case the first
                    // loop already handles.
                    if (keypadInput[(int)ButtonType.Right] == true || keypadInput[(int)ButtonType.Left] == true)
                    {
                        //iterate_deadlock_counter
                        delta /= 4.0f;
                    }
                    locked = true;
                }
            }

            //CHECK_DEADLOCK_FOR_DELTA_TIME
            if (locked == true)
            {
                // Any held conflict keeps adding time; for example, Left and Right alone for 150
                // frames of 0.02 s reach exactly 3, which does not yet exceed the threshold.
                deadlockCheck += delta;
                if(companion != null)
                {
                    companion.Data.DeadlockedTime += delta;
                }
            }
            else
            {
                // Any frame without a conflict resets the timer, so Deadlock needs an unbroken
                // stretch of conflicting input.
                deadlockCheck = 0.0f;
            }
        }

        #endregion

        #region RETURN_ARGUMENTS

        //___________________PUBLIC_RETURN_ARGS_______________________
        public Vector2 VirtualAnalog { get { return virtualAnalog; } }
        public VirtualMouse Mouse { get { return mouse; } }

        public Vector2 VirtualKeypad 
        {
            get 
            { 
                float horizAxis = 0.0f;
                float vertAxis = 0.0f;

                // Pressed and Down both count as held, while Released and Neutral count as 0; Left
                // and Right held together cancel to 0.
                if (buttons[(int)ButtonType.Left] == ButtonState.Pressed || buttons[(int)ButtonType.Left] == ButtonState.Down)
                    horizAxis -= 1;
                if (buttons[(int)ButtonType.Right] == ButtonState.Pressed || buttons[(int)ButtonType.Right] == ButtonState.Down)
                    horizAxis += 1;
                if (buttons[(int)ButtonType.Up] == ButtonState.Pressed || buttons[(int)ButtonType.Up] == ButtonState.Down)
                    vertAxis += 1;
                if (buttons[(int)ButtonType.Down] == ButtonState.Pressed || buttons[(int)ButtonType.Down] == ButtonState.Down)
                    vertAxis -= 1;

                // The result is also cached in virtualKeypad, which is rewritten on every read.
                virtualKeypad = new Vector2(horizAxis, vertAxis);
                return virtualKeypad;
            }
        }

        public bool Deadlock 
        { 
            get 
            {
                // Strictly greater than 3 seconds of accumulated conflict time, which may have
                // been quartered.
                if (deadlockCheck > 3.0f)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            } 
        }

        #endregion

        #region TEST_INPUTS

        //_________________________TESTING_CONTROLS_______________________

        //testing_which_buttons_should_be_pressed_depending_on_which_direction_players_are_told_to_move_in
        private void TestKeypadInput(Vector2 _moveDir)
        {
            // Replaces the whole flag array with four cleared entries before setting the new
            // directions.
            keypadInput = new bool[4] { false, false, false, false };
            // Only the sign decides, and a zero component presses neither direction; for example,
            // (-0.5, 0.2) sets Left and Up.
            if (_moveDir.x < 0.0f)
            {
                keypadInput[(int)ButtonType.Left] = true;
            }
            else if (_moveDir.x > 0.0f)
            {
                keypadInput[(int)ButtonType.Right] = true;
            }

            if (_moveDir.y > 0.0f)
            {
                keypadInput[(int)ButtonType.Up] = true;
            }
            else if (_moveDir.y < 0.0f)
            {
                keypadInput[(int)ButtonType.Down] = true;
            }
        }

        //testing_the_mouse_movements_in_relation_to_where_it_is_on_the_screen
        private void TestMouseInput()
        {
            //Create_Test_Data_To_Test_Function_Mechanisms
            vMouseMove[] moves = new vMouseMove[2] { vMouseMove.NULL, vMouseMove.NULL };

            //Check_X-Axis
            if (Input.GetAxis("Mouse X") > 0)
            {
                // Each mouse axis is reduced to its sign: positive gives Pos, negative gives Neg
                // and zero gives NULL; the moves array stays local to this method.
                moves[0] = vMouseMove.Pos;
            }
            else if (Input.GetAxis("Mouse X") < 0)
            {
                moves[0] = vMouseMove.Neg;
            }
            else
            {
                moves[0] = vMouseMove.NULL;
            }

            if (Input.GetAxis("Mouse Y") > 0)
            {
                moves[1] = vMouseMove.Pos;
            }
            else if (Input.GetAxis("Mouse Y") < 0)
            {
                moves[1] = vMouseMove.Neg;
            }
            else
            {
                moves[1] = vMouseMove.NULL;
            }
        }
        #endregion

        #region PUBLIC_ARGUMENTS

        //_______________________PUBLIC_________________________
        /// <summary>
        /// PLAYER_STATES
        /// </summary>
        public ButtonState this[int buttonIndex]
        {
            // Gives direct access to the current states; writes bypass PressButton's Pressed/Down
            // logic and the UI highlight.
            get { return buttons[buttonIndex]; }
            set { buttons[buttonIndex] = value; }
        }

        public List<ButtonState> Buttons
        {
            get{ return buttons; }
            set{ buttons = value; }
        }

        public List<ButtonState> PrevButtons
        {        
            get{ return prevButtons; }
            set{ prevButtons = value; }
        }

        /// <summary>
        /// Callers set these direction flags each frame; a replacement array must keep at least
        /// four entries, since HandleKeypadInput and CheckDeadlock index it by direction.
        /// </summary>
        public bool[] KeypadInput
        {
            get{ return keypadInput; }
            set{ keypadInput = value; }
        }

        #endregion
    }
}
