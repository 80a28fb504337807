// Stand-in for the missing Brejc.Geometry library: 2D points (double and float) and their lists and arrays.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Brejc.Geometry
{
    public interface IPointD2
    {
        double X { get; }
        double Y { get; }
    }

    public interface IPointF2
    {
        float X { get; }
        float Y { get; }
    }

    public struct PointD2 : IPointD2
    {
        private readonly double x;
        private readonly double y;

        public PointD2(double x, double y)
        {
            this.x = x;
            this.y = y;
        }

        public double X
        {
            get { return this.x; }
        }

        public double Y
        {
            get { return this.y; }
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "{0},{1}", this.x, this.y);
        }

        // "x,y", as a command argument gives it (set-print-bounds-paper center=15.6,46.5).
        public static PointD2 Parse(string text)
        {
            string[] parts = text.Split(',');
            if (parts.Length != 2)
            {
                throw new FormatException("expected x,y");
            }

            return new PointD2(
                double.Parse(parts[0].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture),
                double.Parse(parts[1].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture));
        }
    }

    public struct PointF2 : IPointF2
    {
        private readonly float x;
        private readonly float y;

        public PointF2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public float X
        {
            get { return this.x; }
        }

        public float Y
        {
            get { return this.y; }
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "{0},{1}", this.x, this.y);
        }
    }

    public interface IPointD2List : IEnumerable<IPointD2>
    {
        int PointsCount { get; }
        IPointD2 this[int index] { get; }
        double GetX(int index);
        double GetY(int index);
        void ForEachPoint(Action<double, double> action);

        void ForEachPoint(Action<int, double, double> action, int startIndex, int length);
    }

    public interface IPointF2List : IEnumerable<IPointF2>
    {
        int PointsCount { get; }
        IPointF2 this[int index] { get; }
        float GetX(int index);
        float GetY(int index);
        void ForEachPoint(Action<float, float> action);
    }

    public abstract class PointD2ListBase : IPointD2List
    {
        public abstract int PointsCount { get; }

        public IPointD2 this[int index]
        {
            get { return new PointD2(this.GetX(index), this.GetY(index)); }
        }

        public abstract double GetX(int index);

        public abstract double GetY(int index);

        public void ForEachPoint(Action<double, double> action)
        {
            for (int i = 0; i < this.PointsCount; i++)
                action(this.GetX(i), this.GetY(i));
        }

        public void ForEachPoint(Action<int, double, double> action, int startIndex, int length)
        {
            for (int i = startIndex; i < startIndex + length; i++)
                action(i, this.GetX(i), this.GetY(i));
        }

        public IEnumerator<IPointD2> GetEnumerator()
        {
            for (int i = 0; i < this.PointsCount; i++)
                yield return this[i];
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }
    }

    public abstract class PointF2ListBase : IPointF2List
    {
        public abstract int PointsCount { get; }

        public IPointF2 this[int index]
        {
            get { return new PointF2(this.GetX(index), this.GetY(index)); }
        }

        public abstract float GetX(int index);

        public abstract float GetY(int index);

        public void ForEachPoint(Action<float, float> action)
        {
            for (int i = 0; i < this.PointsCount; i++)
                action(this.GetX(i), this.GetY(i));
        }

        public IEnumerator<IPointF2> GetEnumerator()
        {
            for (int i = 0; i < this.PointsCount; i++)
                yield return this[i];
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }
    }

    public class PointD2Array : PointD2ListBase
    {
        private readonly double[] coords;

        public PointD2Array(int count)
        {
            this.coords = new double[count * 2];
        }

        public override int PointsCount
        {
            get { return this.coords.Length / 2; }
        }

        public override double GetX(int index)
        {
            return this.coords[index * 2];
        }

        public override double GetY(int index)
        {
            return this.coords[index * 2 + 1];
        }

        public void SetPoint(int index, double x, double y)
        {
            this.coords[index * 2] = x;
            this.coords[index * 2 + 1] = y;
        }

        public void SetPoint(int index, IPointD2 point)
        {
            this.SetPoint(index, point.X, point.Y);
        }
    }

    public class PointD2List : PointD2ListBase
    {
        private readonly List<double> coords;

        public PointD2List(int capacity)
        {
            this.coords = new List<double>(capacity * 2);
        }

        public override int PointsCount
        {
            get { return this.coords.Count / 2; }
        }

        public override double GetX(int index)
        {
            return this.coords[index * 2];
        }

        public override double GetY(int index)
        {
            return this.coords[index * 2 + 1];
        }

        public void AddPoint(double x, double y)
        {
            this.coords.Add(x);
            this.coords.Add(y);
        }

        public void AddPoint(IPointD2 point)
        {
            this.AddPoint(point.X, point.Y);
        }
    }

    public class PointF2Array : PointF2ListBase
    {
        private readonly float[] coords;

        public PointF2Array(int count)
        {
            this.coords = new float[count * 2];
        }

        public override int PointsCount
        {
            get { return this.coords.Length / 2; }
        }

        public override float GetX(int index)
        {
            return this.coords[index * 2];
        }

        public override float GetY(int index)
        {
            return this.coords[index * 2 + 1];
        }

        public void SetPoint(int index, float x, float y)
        {
            this.coords[index * 2] = x;
            this.coords[index * 2 + 1] = y;
        }

        public void SetPoint(int index, IPointF2 point)
        {
            this.SetPoint(index, point.X, point.Y);
        }
    }

    public class PointF2List : PointF2ListBase
    {
        private readonly List<float> coords;

        public PointF2List(int capacity)
        {
            this.coords = new List<float>(capacity * 2);
        }

        public override int PointsCount
        {
            get { return this.coords.Count / 2; }
        }

        public override float GetX(int index)
        {
            return this.coords[index * 2];
        }

        public override float GetY(int index)
        {
            return this.coords[index * 2 + 1];
        }

        public void AddPoint(float x, float y)
        {
            this.coords.Add(x);
            this.coords.Add(y);
        }

        public void AddPoint(IPointF2 point)
        {
            this.AddPoint(point.X, point.Y);
        }
    }
}
