using System;
using System.Security.Cryptography;
using UnityEngine;

namespace Evdarel
{
    public class RandomGeneratorModel : BaseModel
    {
        
        
    }

    public class RandomGeneratorView : BaseView<RandomGeneratorModel, RandomGeneratorController>
    {
        private static System.Random rndGenerator;
        private static RNGCryptoServiceProvider cryptoRndGenerator;
        public static RandomGeneratorView Instance;

        public override void Awake()
        {
            // The first instance becomes the singleton. Later ones remove only this component and
            // skip the setup below.
            if (Instance == null) Instance = this;
            else
            {
                Destroy(this);
                return;
            }
            rndGenerator = new System.Random();
            cryptoRndGenerator = new RNGCryptoServiceProvider();
            base.Awake();
        }
        
        /// <summary>
        /// Not cryptosave, needs to have max bigger than -1.
        /// </summary>
        public int getRandom(int max)
        {
            // Next(0, max) gives 0 to max - 1. It throws for a negative max, and a max of 0
            // returns 0.
            return rndGenerator.Next(0,max);
        }

        /// <summary>
        /// Expensive, but the savest
        /// Needs to have max bigger than -1.
        /// </summary>
        public int getRandomCrypto(int max)
        {
            // Draws a single byte (0 to 255), so the result is only below max. A max of 0 throws a
            // divide-by-zero, and values are uneven unless max divides 256.
            byte[] randomNumber = new byte[1];
            cryptoRndGenerator.GetBytes(randomNumber);
            return randomNumber[0]%max;            
        }

        /// <summary>
        /// Returns a number from min (inclusive) to max (exclusive)
        /// </summary>
        public int getRandom(int min, int max)
        {
            return rndGenerator.Next(min, max);
        }

        /// <summary>
        /// Returns a double between [0,1)
        /// </summary>
        public double getRandom01F()
        {
            return rndGenerator.NextDouble();
        }

        /// <summary>
        /// Fills an array with random bytes
        /// </summary>
        public void getRandomBytes(byte[] bytes)
        {
            rndGenerator.NextBytes(bytes);
        }
    }

    public class RandomGeneratorController : BaseController<RandomGeneratorModel>
    {
        
    }
}
