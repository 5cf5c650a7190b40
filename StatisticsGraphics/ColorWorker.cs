/*
 * Hands out colours in turn from a fixed list of 15 that all instances share, while each instance
 * keeps its own position in that list.
 */
using System.Drawing;

namespace StatisticsGraphics
{
    public class ColorWorker
    {
        private static Color[] m_GoodColors;
        private int m_ColorIdx;

        static ColorWorker()
        {
            m_GoodColors = new Color[15] { Color.Blue, Color.Green, Color.Red, Color.DarkOrange, 
                    Color.BlueViolet, Color.Gold, Color.Black, Color.Maroon, Color.Magenta, 
                    Color.LightSkyBlue, Color.SaddleBrown, Color.DeepPink, Color.Gray, Color.LimeGreen, Color.Purple };
        }

        public ColorWorker()
        {
            m_ColorIdx = 0;
        }

        public Color GetColor()
        {
            Color color = m_GoodColors[m_ColorIdx++];
            // Wraps after the last colour, so the 16th call on an instance returns Blue again, as
            // the first call did.
            if (m_ColorIdx >= m_GoodColors.Length)
            {
                m_ColorIdx = 0;
            }
            return color;
        }
    }
}
