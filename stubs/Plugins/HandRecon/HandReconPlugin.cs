// Stand-in for the Android handwriting plugin jp.co.tryants.unity.plugin.HandReconPlugin that
// HandReconManager drives through AndroidJavaObject: collects strokes (screen pixels, y downward) and
// writing boxes, recognizes them with HandRecognizer and answers HandReconManager on a later frame.
using System.Collections.Generic;
using UnityEngine;

namespace jp.co.tryants.unity.plugin
{
    public class HandReconPlugin
    {
        const string Receiver = "HandReconManager";
        static HandReconPlugin s_Instance;

        HandRecognizer recognizer;
        readonly List<List<Pt>> strokes = new List<List<Pt>>();
        List<Pt> current;   // the stroke being drawn, already in strokes
        readonly List<Box> boxes = new List<Box>();
        // hiragana, katakana, alphabet, JIS1 kanji, JIS2 kanji, numeric, symbol, greek, punctuation
        bool[] filter = { true, true, true, true, true, true, true, true, true };

        public static HandReconPlugin instance()
        {
            return s_Instance ?? (s_Instance = new HandReconPlugin());
        }

        // Reads the font templates once.
        public void onCreate()
        {
            if (recognizer != null) return;
            recognizer = new HandRecognizer(HandRecognizer.FontDir);
            if (recognizer.TemplateCount == 0)
                Host.Log?.Invoke("HandReconPlugin: no Hershey fonts in " + HandRecognizer.FontDir + " (apt-get install hershey-fonts-data)");
        }

        public void onResume()
        {
            onCreate();
            Host.UnitySendMessage(Receiver, "onInitialized", recognizer.TemplateCount > 0 ? "true" : "false");
        }

        // Points already come in screen pixels, so there is nothing to scale.
        public void resolutionSet(float width, float height) { }

        public void setCategoryFilter(bool hiragana, bool katakana, bool alphabet, bool jis1Kanji, bool jis2Kanji,
                                      bool numeric, bool symbol, bool greek, bool punctuation)
        {
            filter = new[] { hiragana, katakana, alphabet, jis1Kanji, jis2Kanji, numeric, symbol, greek, punctuation };
        }

        public void clearBoundingBox() { boxes.Clear(); }

        public void addBoundingBox(int x, int y, int width, int height)
        {
            // A box given from its far corner (negative size) is turned around.
            boxes.Add(new Box
            {
                X = width < 0 ? x + width : x, Y = height < 0 ? y + height : y,
                W = System.Math.Abs(width), H = System.Math.Abs(height),
            });
        }

        public void touchStart(float x, float y)
        {
            current = new List<Pt> { new Pt(x, y) };
            strokes.Add(current);
        }

        public void touchMove(float x, float y)
        {
            if (current != null) current.Add(new Pt(x, y));
        }

        public void touchEnd() { current = null; }

        public void clear()
        {
            strokes.Clear();
            current = null;
        }

        // Keeps the ink (clear() drops it); answers onRecognize with JSON, or onRecognizeError.
        public void recognizeStart(bool needCandidates)
        {
            onCreate();
            string json = recognizer.Recognize(strokes, boxes, filter, needCandidates);
            if (json != null)
                Host.UnitySendMessage(Receiver, "onRecognize", json);
            else
                Host.UnitySendMessage(Receiver, "onRecognizeError", strokes.Count == 0 ? "no ink" : "no character of the allowed categories");
        }
    }
}
