namespace pritatia
{
    public class BipolarUtils
    {
        public BipolarUtils()
        {

        }

        //Transform a boolean value into a float (-1, or 1)
        public static float BipolarToFloat(bool b)
        {
            if (b)
            {
                return 1f;
            }
            else
            {
                return -1f;
            }
        }

        //Transform an array of boolean values into an array of floats (-1, or 1s)
        public static float[] BipolarToFloat(bool[] b)
        {
            float[] f = new float[b.Length];

            for (int i = 0; i < b.Length; i++)
            {
                if (b[i])
                {
                    f[i] = 1f;
                }
                else
                {
                    f[i] = -1f;
                }
            }

            return f;
        }

        //Transform an array, into an array of floats (-1 or 1s)
        public static float[,] BipolarToFloat(bool[,] b)
        {
            float[,] f = new float[b.GetLength(0), b.GetLength(1)];

            for (int i = 0; i < b.GetLength(0); i++)
            {
                for (int j = 0; j < b.GetLength(1); j++)
                {
                    if (b[i, j])
                    {
                        f[i, j] = 1f;
                    }
                    else
                    {
                        f[i, j] = -1;
                    }
                }
            }

            return f;
        }

        //Transform float values into booleans (none of which are 0)
        public static bool FloatToBool(float f)
        {
            if (f > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        //Transform an array of floats, into an array of booleans (non of which are 0)
        public static bool[] FloatToBool(float[] f)
        {
            bool[] b = new bool[f.Length];

            for (int i = 0; i < f.Length; i++)
            {
                if (f[i] > 0)
                {
                    b[i] = true;
                }
                else
                {
                    b[i] = false;
                }
            }

            return b;
        }

        //Transform a vector of floats, into a vector of booleans (non of which are 0)
        public static bool[,] FloatToBool(float[,] f)
        {
            bool[,] b = new bool[f.GetLength(0), f.GetLength(1)];

            for (int i = 0; i < f.GetLength(0); i++)
            {
                for (int j = 0; j < f.GetLength(1); j++)
                {
                    if (f[i, j] > 0)
                    {
                        b[i, j] = true;
                    }
                    else
                    {
                        b[i, j] = false;
                    }
                }
            }

            return b;
        }

        //Converting a float into a binary boolean; 1 or 0
        public static float NormaliseBinary(float f)
        {
            if (f > 0)
            {
                return 1f;
            }
            else
            {
                return 0f;
            }
        }

        //Transform a bipolar float, into a binary float
        public static float ToBinary(float f)
        {
            return (f + 1) / 2;
        }

        //Transform a binary float into a bipolar float
        public static float ToBipolar(float f)
        {
            return 2 * NormaliseBinary(f) - 1;
        }

        //Transform a bipolar float into a normalised binary float
        public static float ToNormalisedBinary(float f)
        {
            return NormaliseBinary(ToBinary(f));
        }
    }
}
