using System.Linq;

namespace BelsaZo
{
    /// <summary>
    /// Arrays whose every element is a new T(): a new instance for a class, the default value for
    /// a struct.
    /// </summary>
    public static class GeneratorUtils
    {
        public static T[] CreateInitializedArray<T>(int length) where T : new()
        {
            return Enumerable.Range(0, length).Select(_ => new T()).ToArray();
        }

        public static T[,] CreateInitialized2DimensionalArray<T>(int length1, int length2) where T : new()
        {
            var result = new T[length1, length2];
            for (int i = 0; i < length1; i++)
            {
                for (int j = 0; j < length2; j++)
                {
                    result[i, j] = new T();
                }
            }

            return result;
        }
    }
}
