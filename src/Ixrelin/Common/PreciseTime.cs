/*
 * Fixed-point time stored in a long and counted in ticks of 1/60000 second, so common frame
 * periods are whole numbers and sums of them stay exact. Values are built from ticks, float
 * seconds or the unit helpers, combined with + and -, scaled by an int, and read back as ticks,
 * seconds or an h:m:s string.
 */
namespace Ixrelin.Common
{
    //
    // 高精度の時間. (1/60000秒単位).
    // 
    // その差や加算や変換には並々ならぬ注意を払う必要がある.
    // 特に、派手な間違えとして、フレームレートや再生速度が異なるアニメーションの加算にて、
    // "微細な誤差"のバグを生み出す可能性がある.
    // 
    // PAL/NTSC なら 19003/5 だったりと、60000を越える精度にて除算される時間があるためだ.
    // 
    // 余剰時間や待ち時間の起算用にご使用ください.
    // 
    // ※ 60000, 1001, 1000, 1200 は、すべてこの構造体では、整数で表現できる.
    // ※ 上記以外のアルゴリズムで時間を求める場合は、浮動小数点数で作業することを推奨する.
    // 
    public struct PreciseTime
    {
        private long preciseTime;

        public PreciseTime(PreciseTime preciseTime)
        {
            this.preciseTime = preciseTime.preciseTime;
        }

        public PreciseTime(long preciseTime)
        {
            this.preciseTime = preciseTime;
        }

        public PreciseTime(float second)
        {
            // Scales in float, then truncates toward zero: 0.5f gives 30000 ticks, and float
            // precision limits how exactly large second values come out.
            this.preciseTime = (long)(second * (float)(60000L));
        }

        public static PreciseTime GetUnitVESA()
        {
            // 1000 ticks, one frame at 60 Hz; PAL below is 1200 ticks, which is 1/50 s.
            return new PreciseTime(60000L / 60L);
        }

        public static PreciseTime GetUnitNTSC()
        {
            // 1001 ticks, so a frame lasts 1001/60000 s.
            return new PreciseTime(1001L);
        }

        public static PreciseTime GetUnitPAL()
        {
            return new PreciseTime(60000L / 50L);
        }

        public static PreciseTime GetUnitSecond()
        {
            return new PreciseTime(60000L);
        }

        public static PreciseTime GetUnitMicroSecond()
        {
            // 60 ticks, which is 1/1000 of a second.
            return new PreciseTime(60L);
        }

        public long Get()
        {
            return preciseTime;
        }

        public float GetSecond()
        {
            // Whole seconds and the remainder are converted separately so the float keeps
            // fractional detail on large values: 90000 ticks give 1 + 0.5 = 1.5.
            return (preciseTime / 60000L) + (preciseTime % 60000L) / 60000.0f;
        }

        //! 時間表記を文字列に変換する.
        /*!
                    @return  00:00:00 書式の文字列
                */
        public override string ToString()
        {
            bool isPlus = (preciseTime >= 0);
            // Works on the magnitude and prefixes '-', so every field is non-negative: 5430000
            // ticks give '00:01:30.50', with the fraction as two digits after the seconds.
            long time = (preciseTime >= 0l) ? preciseTime : -preciseTime;
            long Hour = time / 60000L / 60L / 60L;
            long Min = (time / 60000L / 60L) % 60L;
            long Sec = (time / 60000L) % 60L;
            float usec = (time % 60000L) / 60000.0f;
            return (isPlus ? string.Empty : "-")
                + Hour.ToString("00") + ":"
                + Min.ToString("00") + ":"
                + Sec.ToString("00")
                + usec.ToString(".00");
        }

        public static PreciseTime operator +(PreciseTime left, PreciseTime right)
        {
            return new PreciseTime(left.preciseTime + right.preciseTime);
        }

        public static PreciseTime operator -(PreciseTime left, PreciseTime right)
        {
            return new PreciseTime(left.preciseTime - right.preciseTime);
        }

        public static PreciseTime operator *(PreciseTime left, int right)
        {
            return new PreciseTime(left.preciseTime * right);
        }

        public static PreciseTime operator *(int left, PreciseTime right)
        {
            return new PreciseTime(left * right.preciseTime);
        }
    }
}
