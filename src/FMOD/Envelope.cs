/*
 * Reads a curve of points from an envelope XML element and evaluates it by linear interpolation
 * for a value clamped to 0..1. The evaluated value is cached in Result, which Layer reads to scale
 * volume or shift pitch; the dsp_name element decides which of the two the curve drives.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace FMOD
{
	public class Envelope
	{
		public string Name;
		public string Parameter;
		public bool controlVolume;
		public bool controlPitch;
		public List<Point> Points = new List<Point>();
		public float Result;

		public Envelope(XElement elem)
		{
			Name = elem.Element("name").Value;
			Parameter = elem.Element("controlparameter").Value;
			string dsp_name = elem.Element("dsp_name").Value;
			controlVolume = (dsp_name == "Volume");
			controlPitch = (dsp_name == "Pitch");
			IEnumerable<XElement> pointelems = from el in elem.Elements("point") select el;
			float lastx = 0;
			float lasty = 0;
			foreach (var pointelem in pointelems)
			{
				Point p = new Point(pointelem.Value);
				Points.Add(p);
				lastx = p.x;
				lasty = p.y;
			}
			// A curve that ends before x=1 gets a flat point at the last y, so values up to 1
			// still find a point; with no points, lastx stays 0 and (1, 0) is added.
			if (lastx < 1)
			{
				Points.Add(new Point(1, lasty));
			}
			Result = 1;
			if (Points.Count > 0)
			{
				Result = Points[0].y;
			}
		}

		public float getResult(float value)
		{
			float minx = 0;
			float miny = 0;
			if (value > 1)
				value = 1;
			if (value < 0)
				value = 0;
			foreach (Point p in Points)
			{
				if (p.x >= value)
				{
					if (p.x > 0)
					{
						// Interpolates from the previous point, or (0, 0) before the first, to p;
						// e.g. previous (0.5, 0.2), p (1, 0.6) and value 0.75 give 0.2 + 0.25 *
						// 0.4 / 0.5 = 0.4.
						Result = miny + (value - minx) * (p.y - miny) / (p.x - minx);
					}
					else
					{
						Result = p.y;
					}
					break;
				}
				minx = p.x;
				miny = p.y;
			}
			return Result;
		}
	}
	public struct Point
	{
		public float x, y;
		public Point(string str)
		{
			// Expects text of the form "x,y,..." with at least two commas; only the first two
			// fields are parsed.
			int comma1 = str.IndexOf(',');
			int comma2 = str.IndexOf(',', comma1 + 1);
			x = float.Parse(str.Substring(0, comma1), EventSystem.ci);
			y = float.Parse(str.Substring(comma1 + 1, comma2 - comma1 - 1), EventSystem.ci);
		}
		public Point(float x_, float y_)
		{
			x = x_;
			y = y_;
		}
	}
}
