/*
 * Maps times on a horizontal strip to pixel positions and back, in two ways behind one interface.
 * UniformSecondDistribution spreads the whole duration evenly over the strip width.
 * NormSecondDistribution gives the 10% of the duration around a focus time half of the width,
 * gives the rest the other half, and reports that window as its zoomed region. Layout, which the
 * four-argument uniform constructor also calls, must run before the other methods, because they
 * only read the offset, width, duration and segment widths it stores. The duration passed to
 * Layout is in the same units as GetPosition's msec argument and as the values GetSecond returns.
 */
namespace DRAVOLIA.Vision.Vissig
{
    /// <summary>
    /// 均等な秒分布を表すクラスです。
    /// </summary>
    public class UniformSecondDistribution : ISecondDistribution
    {
        private float offset_;
        private float width_;
        private int seconds_;
        /// <summary>
        /// Pixels per second, derived in Layout from the width and the duration; 0 when the width
        /// is 0.
        /// </summary>
        private float secondWidth_;

        /// <summary>
        /// 新規のインスタンスを初期化する。
        /// </summary>
        public UniformSecondDistribution()
        {
        }

        /// <summary>
        /// 新規のインスタンスを初期化する。
        /// </summary>
        /// <param name="seconds">秒数</param>
        /// <param name="offset">ストリップ左端の位置（ピクセル）</param>
        /// <param name="width">ストリップの幅（ピクセル）</param>
        /// <param name="focus">ピックアップ位置の秒数</param>
        public UniformSecondDistribution(int seconds, float offset, float width, int focus)
        {
            Layout(seconds, offset, width, focus);
        }

        /// <summary>
        /// 各秒の幅を再計算する。
        /// </summary>
        /// <param name="seconds">秒数</param>
        /// <param name="offset">ストリップ左端の位置（ピクセル）</param>
        /// <param name="width">ストリップの幅（ピクセル）</param>
        /// <param name="focus">ピックアップ位置の秒数（使用しない）</param>
        /// <returns>常に false</returns>
        public bool Layout(int seconds, float offset, float width, int focus)
        {
            offset_ = offset;
            width_ = width;
            seconds_ = seconds;
            // The duration is divided by 1000 first, so it is taken in milliseconds: a width of
            // 600 over 60000 gives 600 / 60 = 10 pixels per second.
            secondWidth_ = (width_ == 0) ? 0 : width_ / (seconds_ * 0.001F); // 1秒当たりのピクセル数
            return false;
        }

        /// <summary>
        /// 指定した位置における秒を算出する。
        /// </summary>
        /// <param name="position">0時基準位置（ピクセル）</param>
        /// <param name="useOnlyDisplayRectangle">true と指定すると、有効地域外を {int.MinValue} とみなす。false と指定すると、常に判定を行う。</param>
        /// <returns>指定した位置の属す秒値（有効地域外なら int.MinValue）</returns>
        public int GetSecond(float position, bool useOnlyDisplayRectangle)
        {
            if (useOnlyDisplayRectangle)
            {
                // The valid strip is half-open, so a position exactly at offset_ + width_ already
                // counts as outside.
                if (position < offset_ || offset_ + width_ <= position)
                {
                    return int.MinValue;
                }
            }
            // Scales the pixel distance back to the duration's units and rounds to the nearest
            // value: with offset 0, width 600 and duration 60000, position 300 gives 300 * 60000 /
            // 600 = 30000. Without the range check, positions left of the strip give negative
            // values and positions right of it give values past the duration.
            return (int)System.Math.Round((position - offset_) * seconds_ / width_);
        }

        /// <summary>
        /// 指定した時刻の位置を算出する。
        /// </summary>
        /// <param name="msec">ミリ秒</param>
        /// <returns>指定した時刻の位置（→ピクセル数）</returns>
        public float GetPosition(int msec)
        {
            // Inverse of GetSecond: at 10 pixels per second, 30000 msec lands at offset + 300.
            return offset_ + msec * secondWidth_ / 1000.0F;
        }

        /// <summary>
        /// 1 秒当たりの平均位置（ピクセル）を算出する。
        /// </summary>
        /// <returns>平均位置</returns>
        public float GetAverageDistanceOfSeconds()
        {
            // Equals the fixed per-second width, because every second here is drawn the same
            // width.
            return secondWidth_;
        }

        /// <summary>
        /// 補正後の表示領域を取得する。
        /// </summary>
        /// <returns>表示領域（null を返却した場合は、既存の値を使用するという規約）</returns>
        public TimeInterval GetZoomedRegion()
        {
            return null;
        }
    }

    /// <summary>
    /// ピックアップ位置の周辺を拡大する秒分布を表す。
    /// </summary>
    public class NormSecondDistribution : ISecondDistribution
    {
        /// <summary>
        /// Maps segment starts, in duration units and ascending order, to the pixels-per-second
        /// width that holds from that start up to the next key; GetSecond and GetPosition walk it
        /// in this order.
        /// </summary>
        private System.Collections.Generic.SortedDictionary<int, float> secWidths_
            = new System.Collections.Generic.SortedDictionary<int, float>();
        private float offset_;
        private float width_;
        /// <summary>
        /// Focus time kept between Layout calls, so a negative focus lays out again around the
        /// previous one, or around 0 if no focus was ever given.
        /// </summary>
        private float expected_;
        private int seconds_;
        /// <summary>
        /// Start and length of the magnified window from the last Layout; null until Layout has
        /// run.
        /// </summary>
        private TimeInterval zoomedArea_;

        /// <summary>
        /// 新規のインスタンスを初期化する。
        /// </summary>
        public NormSecondDistribution()
        {
        }


        /// <summary>
        /// 各秒の幅を再計算する。
        /// </summary>
        /// <param name="seconds">秒数</param>
        /// <param name="offset">ストリップ左端の位置（ピクセル）</param>
        /// <param name="width">ストリップの幅（ピクセル）</param>
        /// <param name="focus">ピックアップ位置の秒数（負の場合は前回の値を使用）</param>
        /// <returns>常に true</returns>
        public bool Layout(int seconds, float offset, float width, int focus)
        {
            width_ = width;
            if (0 <= focus)
            {
                expected_ = focus;
            }
            offset_ = offset;
            seconds_ = seconds;
            // The 10% of the duration around the focus gets half the width, and the remaining 90%
            // shares the other half.
            const float NormRate = 0.10F;
            const float WideRate = 1.0F - NormRate;
            // Cleared first because SortedDictionary.Add throws on a key that is already present,
            // which a repeated Layout would otherwise hit.
            secWidths_.Clear();
            var normSecs = NormRate * seconds;
            var wideSecs = WideRate * seconds;
            // Pixels per second in each zone: for width 600 and duration 60000, normWidth = 300 /
            // 6 = 50 and wideWidth = 300 / 54 ≈ 5.56.
            var normWidth = 0.5F * width / (normSecs / 1000.0F);
            var wideWidth = 0.5F * width / (wideSecs / 1000.0F);
            // Window centred on the focus: focus 30000 gives 27000 to 33000, so the map becomes 0
            // → wide, 27000 → norm, 33000 → wide, and 27 s * 5.56 + 6 s * 50 + 27 s * 5.56 adds
            // back up to 600 pixels.
            var sec0 = expected_ - normSecs * 0.5F;
            var sec1 = expected_ + normSecs * 0.5F;
            // A window reaching past the start is slid right to begin at 0 and keeps its length:
            // focus 1000 gives -2000..4000, which shifts to 0..6000, with no leading wide segment.
            if (sec0 <= 0.0F)
            {
                sec1 -= sec0;
                sec0 = 0.0F;
                secWidths_.Add(0, normWidth);
            }
            else if (seconds < sec1)
            {
                // A window reaching past the end is slid left to end at the duration: focus 58000
                // gives 55000..61000, which shifts to 54000..60000, and no trailing wide segment
                // follows.
                sec0 -= (sec1 - seconds);
                sec1 = seconds;
                secWidths_.Add(0, wideWidth);
                secWidths_.Add((int)sec0, normWidth);
            }
            else
            {
                secWidths_.Add(0, wideWidth);
                secWidths_.Add((int)sec0, normWidth);
            }
            // The trailing wide segment exists only when the window ends before the duration.
            if (sec1 < seconds_)
            {
                secWidths_.Add((int)sec1, wideWidth);
            }
            // The reported region truncates both bounds to whole units.
            zoomedArea_ = new TimeInterval((int)sec0, (int)(sec1 - sec0));
            return true;
        }

        /// <summary>
        /// 指定した位置における秒を算出する。
        /// </summary>
        /// <param name="position">0時基準位置（ピクセル）</param>
        /// <param name="useOnlyDisplayRectangle">使用しない</param>
        /// <returns>指定した位置の属す秒値</returns>
        public int GetSecond(float position, bool useOnlyDisplayRectangle)
        {
            // prevWidth stays negative until the first key is read, so the first iteration only
            // records that segment without measuring it.
            var prevWidth = -1.0F;
            var prevSec = 0;
            position -= offset_;
            foreach (var item in secWidths_)
            {
                if (0.0F < prevWidth)
                {
                    // Pixel length of the previous segment. If the position falls inside it the
                    // loop stops; otherwise that length is used up and the walk moves on.
                    var posW = prevWidth * (item.Key - prevSec) * 0.001F;
                    if (position < posW)
                    {
                        break;
                    }
                    position -= posW;
                }
                prevWidth = item.Value;
                prevSec = item.Key;
            }
            // Converts the pixels left over inside the found segment back to time and truncates.
            // With the example map, position 200 uses up 150 for the first segment, leaves 50 in
            // the 50-pixel-per-second segment, and returns 27000 + 50 / 50 * 1000 = 28000.
            // Positions past the last key extrapolate at that segment's width, and the
            // display-rectangle flag is never checked.
            return (int)(prevSec + position / prevWidth * 1000.0F);
        }

        /// <summary>
        /// 指定した時刻の位置を算出する。
        /// </summary>
        /// <param name="msec">ミリ秒</param>
        /// <returns>指定した時刻の位置（→ピクセル数）</returns>
        public float GetPosition(int msec)
        {
            var pos = 0.0F;
            var width = -1.0F;
            var lastSec = 0;
            var iSec = msec;
            // 加算すべき区間位置の算出
            foreach (var item in secWidths_)
            {
                // A key equal to msec already counts, so a time exactly on a segment start is
                // placed in the segment that starts there.
                if (iSec < item.Key)
                {
                    break;
                }
                if (0.0F < width)
                {
                    // Adds the full pixel length of each segment that ends at or before msec.
                    pos += width * (item.Key - lastSec) * 0.001F;
                }
                width = item.Value;
                lastSec = item.Key;
            }
            // 端数分
            pos += width * ((iSec - lastSec) * 0.001F);
            // For msec 28000 with the example map: 27 s * 5.56 ≈ 150, plus 1 s * 50 = 50, gives
            // offset + 200, the inverse of GetSecond.
            return offset_ + pos;
        }

        /// <summary>
        /// 1 秒当たりの平均位置（ピクセル）を算出する。
        /// </summary>
        /// <returns>平均位置</returns>
        public float GetAverageDistanceOfSeconds()
        {
            if (0 >= seconds_)
            {
                return 0.0F;
            }
            // Averages over the whole strip regardless of the zoom: 600 pixels over 60000 gives
            // 10.
            return width_ / (seconds_ * 0.001F);
        }

        /// <summary>
        /// 補正後の表示領域を取得する。
        /// </summary>
        /// <returns>表示領域</returns>
        public TimeInterval GetZoomedRegion()
        {
            return zoomedArea_;
        }

    }
}
