// Core of the stand-in for the handwriting plugin (no engine types): reads Hershey vector-font glyphs as
// templates, splits ink into characters and matches each with a $P point-cloud matcher, answering JSON.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace jp.co.tryants.unity.plugin
{
    internal struct Pt
    {
        public float X, Y;
        public Pt(float x, float y) { X = x; Y = y; }
    }

    internal struct Box
    {
        public float X, Y, W, H;
    }

    internal sealed class HandRecognizer
    {
        public const string FontDir = "/usr/share/hershey-fonts";
        // Roman sans (simplex, duplex) and serif (triplex, Times) fonts; one glyph a line from ASCII 32.
        static readonly string[] FontNames = { "rowmans", "rowmand", "rowmant", "timesr" };
        const int CatAlphabet = 2, CatNumeric = 5;  // indexes into the nine category flags
        const int N = 32;               // points per cloud
        const int TopK = 10;            // candidates per character
        const float SizeWeight = 0.02f; // cost per unit of |ln(observed / expected height)|
        const float MinShare = 0.25f;   // least length counted for a stroke, relative to the character size
        const float GapRatio = 0.02f;   // strokes closer than this * ink height belong to one character

        sealed class Template
        {
            public char Ch;
            public Pt[] Cloud;
            public float Height, Cap, Body; // glyph height, font cap height, font body (cap top to descender)
        }

        readonly List<Template> templates = new List<Template>();
        public int TemplateCount { get { return templates.Count; } }

        public HandRecognizer(string dir)
        {
            foreach (string name in FontNames)
            {
                string path = Path.Combine(dir, name + ".jhf");
                if (File.Exists(path))
                    LoadFont(File.ReadAllLines(path));
            }
        }

        void LoadFont(string[] lines)
        {
            var glyphs = lines.Where(l => l.Length >= 8).Select(ParseGlyph).ToList();
            if (glyphs.Count < 'z' - 32 + 1)
                return;
            Bounds(glyphs['H' - 32], out _, out float capTop, out _, out float capBottom);
            Bounds(glyphs['p' - 32], out _, out _, out _, out float descBottom);
            for (char c = '0'; c <= 'z'; c++)
            {
                if (!char.IsLetterOrDigit(c) || glyphs[c - 32].Count == 0)
                    continue;
                Bounds(glyphs[c - 32], out _, out float top, out _, out float bottom);
                templates.Add(new Template
                {
                    Ch = c, Cloud = Cloud(glyphs[c - 32]), Height = bottom - top,
                    Cap = capBottom - capTop, Body = descBottom - capTop,
                });
            }
        }

        // A .jhf line: 5-char id, 3-char vertex count, then coordinate pairs as chars offset from 'R';
        // the first pair holds the margins and " R" lifts the pen.
        static List<List<Pt>> ParseGlyph(string line)
        {
            int count = int.Parse(line.Substring(5, 3).Trim(), CultureInfo.InvariantCulture);
            var strokes = new List<List<Pt>>();
            var cur = new List<Pt>();
            for (int i = 1; i < count && 8 + 2 * i + 1 < line.Length; i++)
            {
                char a = line[8 + 2 * i], b = line[8 + 2 * i + 1];
                if (a == ' ' && b == 'R')
                {
                    if (cur.Count > 0) strokes.Add(cur);
                    cur = new List<Pt>();
                }
                else
                    cur.Add(new Pt(a - 'R', b - 'R'));
            }
            if (cur.Count > 0) strokes.Add(cur);
            return strokes;
        }

        static void Bounds(IEnumerable<List<Pt>> strokes, out float left, out float top, out float right, out float bottom)
        {
            left = top = float.MaxValue;
            right = bottom = float.MinValue;
            foreach (var s in strokes)
                foreach (var p in s)
                {
                    left = Math.Min(left, p.X); right = Math.Max(right, p.X);
                    top = Math.Min(top, p.Y); bottom = Math.Max(bottom, p.Y);
                }
        }

        static float Sq(Pt a, Pt b)
        {
            float dx = a.X - b.X, dy = a.Y - b.Y;
            return dx * dx + dy * dy;
        }

        static float Dist(Pt a, Pt b) { return (float)Math.Sqrt(Sq(a, b)); }

        static float Length(List<Pt> s)
        {
            float len = 0;
            for (int i = 1; i < s.Count; i++) len += Dist(s[i - 1], s[i]);
            return len;
        }

        // $P cloud: N points shared among the strokes by length (short ones counted as MinShare of the size),
        // each stroke resampled evenly, then centred on the centroid and scaled by the larger side.
        static Pt[] Cloud(List<List<Pt>> strokes)
        {
            if (strokes.Count > N / 2) // too many pieces to share out: treat as one path
                strokes = new List<List<Pt>> { strokes.SelectMany(s => s).ToList() };
            Bounds(strokes, out float x0, out float y0, out float x1, out float y1);
            float minLen = MinShare * Math.Max(x1 - x0, y1 - y0); // so a tapped dot weighs like a drawn one
            float[] len = strokes.Select(s => Math.Max(Length(s), minLen)).ToArray();
            float total = len.Sum();
            int[] k = len.Select(x => Math.Max(1, (int)Math.Round(total > 0 ? N * x / total : (float)N / strokes.Count))).ToArray();
            while (k.Sum() > N) { int i = Array.IndexOf(k, k.Max()); k[i]--; }
            while (k.Sum() < N) { int i = Array.IndexOf(len, len.Max()); k[i]++; }

            var pts = new List<Pt>(N);
            for (int s = 0; s < strokes.Count; s++)
                pts.AddRange(Resample(strokes[s], k[s], Length(strokes[s])));

            Bounds(new[] { pts }, out x0, out y0, out x1, out y1);
            float scale = Math.Max(Math.Max(x1 - x0, y1 - y0), 1e-6f);
            float cx = pts.Average(p => p.X), cy = pts.Average(p => p.Y);
            return pts.Select(p => new Pt((p.X - cx) / scale, (p.Y - cy) / scale)).ToArray();
        }

        // k points evenly along the stroke (one point: the middle of its length).
        static IEnumerable<Pt> Resample(List<Pt> s, int k, float len)
        {
            for (int j = 0; j < k; j++)
            {
                float want = k == 1 ? len / 2 : len * j / (k - 1), acc = 0;
                Pt p = s[0];
                for (int i = 1; i < s.Count; i++)
                {
                    float d = Dist(s[i - 1], s[i]);
                    if (acc + d >= want && d > 0)
                    {
                        float t = (want - acc) / d;
                        p = new Pt(s[i - 1].X + t * (s[i].X - s[i - 1].X), s[i - 1].Y + t * (s[i].Y - s[i - 1].Y));
                        break;
                    }
                    acc += d;
                    p = s[i];
                }
                yield return p;
            }
        }

        // Greedy $P cloud distance, tried from several start points in both directions; the result is
        // the weighted mean squared point distance (squares punish far misses, e.g. open vs closed bowls).
        static float CloudDistance(Pt[] a, Pt[] b)
        {
            int step = (int)Math.Floor(Math.Sqrt(N));
            float best = float.MaxValue;
            for (int i = 0; i < N; i += step)
                best = Math.Min(best, Math.Min(GreedyMatch(a, b, i, best), GreedyMatch(b, a, i, best)));
            return best / ((N + 1) / 2f);
        }

        static float GreedyMatch(Pt[] a, Pt[] b, int start, float bound)
        {
            var used = new bool[N];
            float sum = 0;
            int i = start;
            do
            {
                int index = -1;
                float min = float.MaxValue;
                for (int j = 0; j < N; j++)
                {
                    if (used[j]) continue;
                    float d = Sq(a[i], b[j]);
                    if (d < min) { min = d; index = j; }
                }
                used[index] = true;
                sum += (1 - (float)((i - start + N) % N) / N) * min;
                if (sum >= bound) return float.MaxValue; // cannot beat the best so far
                i = (i + 1) % N;
            } while (i != start);
            return sum;
        }

        // Strokes to characters: by the box holding each stroke's centre (else the nearest box) when
        // boxes are given, else by gaps between the strokes' horizontal extents, left to right.
        static List<List<List<Pt>>> Split(List<List<Pt>> strokes, List<Box> boxes, out List<float> refHeights)
        {
            var groups = new List<List<List<Pt>>>();
            refHeights = new List<float>();
            if (boxes.Count > 0)
            {
                var byBox = boxes.Select(_ => new List<List<Pt>>()).ToList();
                foreach (var s in strokes)
                {
                    float cx = s.Average(p => p.X), cy = s.Average(p => p.Y);
                    int best = 0;
                    float bestD = float.MaxValue;
                    for (int i = 0; i < boxes.Count; i++)
                    {
                        Box b = boxes[i];
                        float dx = Math.Max(Math.Max(b.X - cx, cx - (b.X + b.W)), 0);
                        float dy = Math.Max(Math.Max(b.Y - cy, cy - (b.Y + b.H)), 0);
                        float d = dx * dx + dy * dy; // 0 inside the box
                        if (d < bestD) { bestD = d; best = i; }
                    }
                    byBox[best].Add(s);
                }
                for (int i = 0; i < boxes.Count; i++)
                    if (byBox[i].Count > 0) { groups.Add(byBox[i]); refHeights.Add(boxes[i].H); }
                return groups;
            }

            Bounds(strokes, out _, out float top, out _, out float bottom);
            float gap = GapRatio * Math.Max(bottom - top, 1);
            float right = float.MinValue;
            foreach (var s in strokes.OrderBy(s => s.Min(p => p.X)))
            {
                if (groups.Count == 0 || s.Min(p => p.X) - right > gap)
                {
                    groups.Add(new List<List<Pt>>());
                    right = float.MinValue;
                }
                groups[groups.Count - 1].Add(s);
                right = Math.Max(right, s.Max(p => p.X));
            }
            return groups;
        }

        static float InkHeight(List<List<Pt>> strokes)
        {
            Bounds(strokes, out _, out float top, out _, out float bottom);
            return Math.Max(bottom - top, 1);
        }

        // Recognizes the ink; null when there is no ink or the filter allows no template.
        public string Recognize(List<List<Pt>> strokes, List<Box> boxes, bool[] filter, bool needCandidates)
        {
            strokes = strokes.Where(s => s.Count > 0).ToList();
            var allowed = templates.Where(t => filter[char.IsDigit(t.Ch) ? CatNumeric : CatAlphabet]).ToList();
            if (strokes.Count == 0 || allowed.Count == 0)
                return null;

            var groups = Split(strokes, boxes, out List<float> boxHeights);
            // Without boxes the tallest character of a line stands for the cap height, if it is clearly
            // taller than the shortest; a lone character or an even line has no size reference.
            float[] heights = groups.Select(InkHeight).ToArray();
            float lineHeight = heights.Max();
            if (boxes.Count > 0 || lineHeight < 1.3f * heights.Min())
                lineHeight = 0;

            var text = new StringBuilder();
            var cands = new StringBuilder();
            for (int g = 0; g < groups.Count; g++)
            {
                Pt[] cloud = Cloud(groups[g]);
                float h = heights[g];
                var ranked = allowed
                    .Select(t => new { t.Ch, Cost = CloudDistance(cloud, t.Cloud) + SizeCost(t, h, boxes.Count > 0 ? boxHeights[g] : 0, lineHeight) })
                    .GroupBy(x => x.Ch, (ch, xs) => new { Ch = ch, Cost = xs.Min(x => x.Cost) })
                    .OrderBy(x => x.Cost).Take(TopK).ToList();
                text.Append(ranked[0].Ch);
                cands.Append(g > 0 ? "," : "").Append("{\"chars\":[")
                     .Append(string.Join(",", ranked.Select(x => ((int)x.Ch).ToString(CultureInfo.InvariantCulture))))
                     .Append("],\"scores\":[")
                     .Append(string.Join(",", ranked.Select(x => (1 / (1 + 100 * x.Cost)).ToString("0.0000", CultureInfo.InvariantCulture))))
                     .Append("]}");
            }
            var json = new StringBuilder("{\"STRING\":\"").Append(text).Append('"');
            if (needCandidates)
                json.Append(",\"CANDIDATES\":[").Append(cands).Append(']');
            return json.Append('}').ToString();
        }

        // $P ignores size, so capitals and smalls of one shape (o/O, s/S, ...) are told apart by the
        // ink's height against the box (glyph height / font body) or the line (glyph height / cap height).
        static float SizeCost(Template t, float inkH, float boxH, float lineH)
        {
            float observed, expected;
            if (boxH > 0) { observed = inkH / boxH; expected = t.Height / t.Body; }
            else if (lineH > 0) { observed = inkH / lineH; expected = Math.Min(1, t.Height / t.Cap); }
            else return 0;
            return SizeWeight * Math.Abs((float)Math.Log(Math.Max(observed, 0.01f) / Math.Max(expected, 0.01f)));
        }
    }
}
