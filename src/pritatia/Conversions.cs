using UnityEngine;

namespace pritatia
{
    public class Conversions
    {
        public Conversions()
        {

        }

        /// <summary>
        /// returns true if float >= 1, false if not
        /// </summary>
        public static bool FloatToBool(float f)
        {
            bool isAboveOne;

            if(f >= 1)
            {
                isAboveOne = true;
            }
            else
            {
                isAboveOne= false;
            }

            return isAboveOne;
        }

        /// <summary>
        /// takes in array of floats and returns bool array by converting each float with FloatToBool
        /// </summary>
        public static bool[] FloatToBool(float[] f)
        {
            int count = f.Length;
            bool[] bools = new bool[count];

            for (int i = 0; i < count; i++)
            {
                bools[i] = FloatToBool(f[i]);
            }

            return bools;
        }

        /// <summary>
        /// can take in a false, and true argument and returns a float based on 
        /// </summary>
        public static float BoolToFloat(bool b, float FALSE = 0f, float TRUE = 1f)
        {
            float f;

            if(b == true)
            {
                f = TRUE;
            }
            else
            {
                f = FALSE;
            }

            return f;
        }

        /// <summary>
        /// calls bool to float for each bool in array
        /// </summary>
        public static float[] BoolToFloat(bool[] b, float FALSE = 0f, float TRUE = 1f)
        {
            int count = b.Length;
            float[] floats = new float[count];

            for(int i = 0; i < count; i++)
            {
                floats[i] = BoolToFloat(b[i], FALSE, TRUE);
            }

            return floats;
        }

        /// <summary>
        /// returns 1 if >= 1, 0 if less than 1 and greater than 0,
        /// returns -1 if <= -1, 0 if greater than -1 and less than 0
        /// </summary>
        public static float FloatToFloor1(float f)
        {
            float retval = 0f;

            #region positive

            if (f >= 0)
            {
                if (f >= 1)
                {
                    retval = 1f;
                }
                else if (f < 1)
                {
                    retval = 0;
                }
            }

            #endregion

            #region negative

            else
            {
                if (f <= -1f)
                {
                    retval = -1;
                }
                else if(f > -1f)
                {
                    retval = 0;
                }
            }

            #endregion

            return retval;
        }

        /// <summary>
        /// calls floatToFloor1 for each index in size of array
        /// </summary>
        public static float[] FloatToFloor1(float[] f)
        {
            float[] floats = new float[f.Length];
            for(int i = 0; i < f.Length; i++)
            {
                floats[i] = FloatToFloor1(f[i]);
            }

            return floats;
        }

        /// <summary>
        /// clamps value between float.threshold and -float.threshold and makes sure it stays circular, (since we are dealing with degrees)
        /// </summary>
        public static float RotationClamp(float degrees, float thresh = 180)
        {
            float retVal = degrees;
            if (degrees > thresh)
            {
                float remainder = degrees - thresh;
                retVal = -(thresh - remainder);
            }
            else if (degrees < -thresh)
            {
                float remainder = degrees + thresh;
                retVal = thresh + remainder;
            }
            return retVal;
        }
    }
}
