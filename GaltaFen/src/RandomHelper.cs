using System;
using System.Security.Cryptography;
using System.Threading;

namespace GaltaFen
{
    /// <summary>
    /// All variants use System.Random; the seeds only change the starting state, and the output is
    /// not cryptographic.
    /// </summary>
    public class RandomHelper
    {
        // Generate a random number for a random seed
        private static int GetRandomSeed()
        {
            var bytes = new byte[4];
            var rng = new RNGCryptoServiceProvider();
            rng.GetBytes(bytes);
            // Four random bytes read as an int, which may be negative.
            return BitConverter.ToInt32(bytes, 0);
        }

        // Generate a random number for a random seed
        private static int GetRandomSeedByGuid()
        {
            var id = Guid.NewGuid();
            // The GUID's hash serves as the seed.
            return id.GetHashCode();
        }


        /// <summary>
        ///     生成随机数使用Thread.Sleep() + new Random()
        /// </summary>
        /// <param name="array">填充数据的数组</param>
        /// <param name="minValue">最小值</param>
        /// <param name="maxValue">最大值</param>
        public static void GetRandomBySleep(int[] array, int minValue = 0, int maxValue = 1000)
        {
            var length = array.Length;

            var rd = new Random();

            for (var i = 0; i < length; i++)
            {
                Thread.Sleep(1);
                // maxValue is exclusive, so the defaults give 0 to 999. minValue equal to maxValue
                // returns minValue; minValue above maxValue throws.
                array[i] = rd.Next(minValue, maxValue);
            }
        }

        /// <summary>
        ///     生成随机数使用new Random()
        /// </summary>
        /// <returns>随机数</returns>
        public static int GetRandomBySleep(int minValue = 0, int maxValue = 1000)
        {
            // Seeded from the clock on each call, so calls close together can get the same seed
            // and the same number.
            var rd = new Random();
            return rd.Next(minValue, maxValue);
        }


        /// <summary>
        ///     生成随机数使用new Random(随机种子)，随机种子使用的是RNGCryptoServiceProvider.GetBytes函数
        /// </summary>
        /// <param name="array">填充数据的数组</param>
        /// <param name="minValue">最小值</param>
        /// <param name="maxValue">最大值</param>
        public static void GenRandomByRNG(int[] array, int minValue = 0, int maxValue = 1000)
        {
            var length = array.Length;

            var rd = new Random(GetRandomSeed());

            for (var i = 0; i < length; i++)
            {
                array[i] = rd.Next(minValue, maxValue);
            }
        }

        /// <summary>
        ///     生成随机数使用new Random(随机种子)，随机种子使用的是RNGCryptoServiceProvider.GetBytes函数
        /// </summary>
        /// <returns>随机数</returns>
        public static int GenRandomByRNG(int minValue = 0, int maxValue = 1000)
        {
            // A fresh random seed per call, so back-to-back calls do not share the clock seed.
            var rd = new Random(GetRandomSeed());
            return rd.Next(minValue, maxValue);
        }


        /// <summary>
        ///     生成随机数使用new Random(随机种子)，随机种子使用的是Guid
        /// </summary>
        /// <param name="array">填充数据的数组</param>
        /// <param name="minValue">最小值</param>
        /// <param name="maxValue">最大值</param>
        public static void GenRandomByGuid(int[] array, int minValue = 0, int maxValue = 1000)
        {
            var length = array.Length;

            var rd = new Random(GetRandomSeedByGuid());

            for (var i = 0; i < length; i++)
            {
                array[i] = rd.Next(minValue, maxValue);
            }
        }

        /// <summary>
        ///     生成随机数使用new Random(随机种子)，随机种子使用的是Guid
        /// </summary>
        /// <returns>随机数</returns>
        public static int GenRandomByGuid(int minValue = 0, int maxValue = 1000)
        {
            var rd = new Random(GetRandomSeedByGuid());
            return rd.Next(minValue, maxValue);
        }
    }
}
