/*
 * Static game helpers: bit constants, rounding, clamping and linear interpolation, weighted random
 * picks over Unity's random generator, angle wrapping and signed planar angles, fixed-point powers
 * with BigInteger, and thin vector wrappers. No state is kept beyond the global Unity random seed
 * that Srand sets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using BigInteger = System.Numerics.BigInteger;

namespace Client.Framework.Core
{

    public class AMath
    {

        public const int BIT0 = 1 << 0;
        public const int BIT1 = 1 << 1;
        public const int BIT2 = 1 << 2;
        public const int BIT3 = 1 << 3;
        public const int BIT4 = 1 << 4;
        public const int BIT5 = 1 << 5;
        public const int BIT6 = 1 << 6;
        public const int BIT7 = 1 << 7;
        public const int BIT8 = 1 << 8;
        public const int BIT9 = 1 << 9;
        public const int BIT10 = 1 << 10;
        public const int BIT11 = 1 << 11;
        public const int BIT12 = 1 << 12;
        public const int BIT13 = 1 << 13;
        public const int BIT14 = 1 << 14;
        public const int BIT15 = 1 << 15;
        public const int BIT16 = 1 << 16;
        public const int BIT17 = 1 << 17;
        public const int BIT18 = 1 << 18;
        public const int BIT19 = 1 << 19;
        public const int BIT20 = 1 << 20;
        public const int BIT21 = 1 << 21;
        public const int BIT22 = 1 << 22;
        public const int BIT23 = 1 << 23;
        public const int BIT24 = 1 << 24;
        public const int BIT25 = 1 << 25;
        public const int BIT26 = 1 << 26;
        public const int BIT27 = 1 << 27;
        public const int BIT28 = 1 << 28;
        public const int BIT29 = 1 << 29;
        public const int BIT30 = 1 << 30;
        /// <summary>
        /// 1 &lt;&lt; 31 sets the sign bit, so BIT31 equals int.MinValue.
        /// </summary>
        public const int BIT31 = 1 << 31;
        public const int BIT32 = BIT0;


        #region 算術関係


        /// <summary> 四捨五入 </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static int RoundToInt(float value)
        {
            // Halves round toward positive infinity: 2.5 gives 3, -2.5 gives floor(-2.0) = -2, and
            // -2.6 gives -3.
            if (value > 0)
            {
                return (int)(value + .5f);
            }
            else
            {
                return (int)Mathf.Floor(value + .5f);
            }
        }

        public static int Range(int min, int value, int max)
        {
            // Clamps through float, so Range(0, 5, 3) gives 3; if min exceeds max, min wins
            // because Max is applied last.
            return (int)Range((float)min, (float)value, (float)max);
        }
        public static float Range(float min, float value, float max)
        {
            return Mathf.Max(min, Mathf.Min(max, value));
        }
        public static Vector3 Range(Vector3 min, Vector3 value, Vector3 max)
        {
            return new Vector3(
                Mathf.Max(min.x, Mathf.Min(max.x, value.x)),
                Mathf.Max(min.y, Mathf.Min(max.y, value.y)),
                Mathf.Max(min.z, Mathf.Min(max.z, value.z))
            );
        }
        /// <summary> 一次方程式計算 </summary>
        public static float Liner(float x, float x0, float x1, float y0, float y1)
        {
            // Line through (x0,y0) and (x1,y1) that also extrapolates beyond them; Liner(5, 0, 10,
            // 0, 100) gives 50, and x0 equal to x1 divides by zero.
            return ((y1 - y0) / (x1 - x0)) * (x - x0) + y0;
        }

        #endregion 算術関係


        #region 乱数関係


        /// <summary> 乱数用の種を現在時間から定義する </summary>
        public static void Srand()
        {
            // Ticks is cast to int, so only its low 32 bits become the seed.
            UnityEngine.Random.seed = (int)DateTime.Now.Ticks;
        }

        /// <summary> min以上max以下の整数乱数 </summary>
        public static int Rand(int min, int max)
        {
            // Unity's integer Range excludes max, so the +1 makes max inclusive.
            return UnityEngine.Random.Range(min, max + 1);
        }

        /// <summary> 少数第３位まで乱数保証 </summary>
        public static float FRand(float min, float max, int per = 1000)
        {
            // Works in steps of 1/per: min 0.5, max 1.0 and per 1000 draw an int from 500 to 1000
            // and divide back, giving steps of 0.001.
            int value = UnityEngine.Random.Range((int)Mathf.Floor(min * per), (int)Mathf.Floor(max * per) + 1);
            return (float)value / per;
        }

        /// <summary> ロット </summary>
        public static int Lots(int[] lots)
        {
            int max = 0;
            foreach (int l in lots)
            {
                max += l;
            }
            // Picks index i with probability lots[i]/sum: weights [1, 3] give rand 0 to 3, where 0
            // returns 0 and 1 to 3 return 1. An empty array returns -1.
            int rand = Rand(0, max - 1);
            for (int i = 0; i < lots.Length; ++i)
            {
                rand -= lots[i];
                if (rand < 0)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary> ディクショナリで取得できる値の取得 </summary>
        /// <returns></returns>
        public static T LotsDictonary<T>(Dictionary<T, int> targetDict)
        {
            var max = 0;
            foreach (var count in targetDict.Values)
            {
                max += count;
            }
            // The same weighted pick over the values; if no key is chosen, the first key is
            // returned.
            var rand = Rand(0, max - 1);
            foreach (var key in targetDict.Keys)
            {
                rand -= targetDict[key];
                if (rand < 0)
                {
                    return key;
                }
            }
            return new List<T>(targetDict.Keys)[0];
        }



        #endregion 乱数関係


        #region 角度変換関係


        /// <summary> ラジアン角度 round_radian = -Pi ~ Pi </summary>
        public static float RoundPI(float rad)
        {
            // The double modulo maps any angle, negatives included, into [0, 2π), and the upper
            // half is shifted down to give (-π, π]; for example 3π/2 becomes -π/2.
            float deg = (rad % (Mathf.PI * 2f) + Mathf.PI * 2f) % (Mathf.PI * 2f);
            return (deg <= Mathf.PI) ? deg : deg - Mathf.PI * 2f;
        }

        /// <summary> 度数角度 round_degree = -180f ~ 180f </summary>
        public static float RoundDeg(float deg)
        {
            // Same wrapping in degrees: 270 gives -90, -190 gives 170, and 180 stays 180.
            float deg2 = (deg % 360f + 360f) % 360f;
            return (deg2 <= 180f) ? deg2 : deg2 - 360f;
        }

        public static float AngleY(Vector3 src, Vector3 dest)
        {
            // Signed angle in degrees from src to dest in the XZ plane. Vector3.Angle gives 0 to
            // 180, then dest is rotated by the turn that takes src onto +Z, and the sign of its x
            // picks the sign; src (0,0,1) with dest (1,0,0) gives 90.
            Vector3 srcXZ = new Vector3(src.x, 0f, src.z).normalized;
            Vector3 destXZ = new Vector3(dest.x, 0f, dest.z).normalized;
            float angle = Vector3.Angle(srcXZ, destXZ);
            Quaternion q = Quaternion.FromToRotation(srcXZ, Vector3.forward);
            return ((q * dest).x >= 0f) ? angle : -angle;
        }

        /*=== 2d用角度生成関数 ===*/
        public static float Angle2DDeg(Vector2 src, Vector2 dest)
        {
            // 2D y maps to -Z, so src (0,-1) and dest (1,0) give 90.
            return AngleY(new Vector3(src.x, 0f, -src.y), new Vector3(dest.x, 0f, -dest.y));
        }

        #endregion 角度変換関係



        #region 巨大数計算


        /// <summary> べき乗值 </summary>
        public static BigInteger Pow(float value, int count, int per = 10000, int retPer = 1)
        {
            // A zero or negative count returns retPer, which is 1 in the scaled form.
            if (count <= 0)
            {
                //0乗なので１を返す
                return retPer;
            }
            // value*per is truncated to an integer, raised to count, scaled by retPer and divided
            // by per^count using integer division. Pow(1.5f, 2) gives 225000000 / 100000000 = 2,
            // and retPer 100 gives 225, meaning 2.25.
            BigInteger v = new BigInteger((long)(value * per));
            BigInteger p = new BigInteger((long)per);
            BigInteger rv = BigInteger.Parse(v.ToString());
            BigInteger rp = BigInteger.Parse(p.ToString());
            for (var i = 1; i < count; ++i)
            {
                rv *= v;
                rp *= p;
            }
            rv *= retPer;
            return rv / rp;
        }
        #endregion 巨大数計算



        #region ベクトル演算

        /// <summary>
        /// ベクトルを正規化
        /// </summary>
        /// <param name="vec"></param>
        public static void Vector3Normalize(ref Vector3 vec)
        {
            // Normalizes the caller's vector in place through ref.
            vec.Normalize();
        }

        /// <summary>
        /// ベクトルの長さを取得
        /// </summary>
        /// <param name="vec"></param>
        /// <returns></returns>
        public static float Vector3Length(Vector3 vec)
        {
            return vec.magnitude;
        }

        /// <summary>
        /// ベクトルの距離を取得
        /// </summary>
        /// <param name="src"></param>
        /// <param name="dist"></param>
        /// <returns></returns>
        public static float Vector3Distance(Vector3 src, Vector3 dist)
        {
            return Vector3.Distance(src, dist);
        }

        public static Vector2 Vector2Diff(Vector2 goal, Vector2 start)
        {
            // The vector from start to goal.
            return new Vector2(goal.x - start.x, goal.y - start.y);
        }

        /// <summary>
        /// ベクトル長さを取得
        /// </summary>
        /// <param name="vec"></param>
        /// <returns></returns>
        public static float Vector2Length(Vector2 vec)
        {
            //ベクトルの大きさ
            return vec.magnitude;
        }

        #endregion ベクトル演算
    }
}
