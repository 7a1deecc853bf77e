/*
 * Measures text for a TextMesh by briefly setting its text, reading the renderer's bounds width
 * and then restoring the text, and caches each measured width in dict. Awake seeds the cache with
 * the widths of 'a' and space. GetTextWidth adds up per-character widths. FitToWidth splits text
 * into words or single characters and fills lines greedily, inserting line breaks where the
 * running width passes the limit.
 */
using UnityEngine;
using System;
using System.Collections;

public class AutoWrapTextMesh : MonoBehaviour {
    /// <summary>
    /// Keys are chars from GetTextWidth and strings from FitToWidth; a char and a one-letter string
    /// are different keys, so each method keeps its own entries.
    /// </summary>
    private Hashtable dict;

    private TextMesh   textMesh;
    private Renderer   tRenderer;

    public bool bSeperatedByChar;

    // Use this for initialization
    void Awake () {
        textMesh   = GetComponent<TextMesh>();

        if (textMesh != null) {
            tRenderer  = GetComponent<Renderer>();
            dict       = new Hashtable();

            getSpace();
        }
    }

    /// <summary>
    /// Space width is found as width("a a") minus twice width("a"); for example, 0.55 − 2×0.2 =
    /// 0.15. Hashtable.Add throws on a duplicate key, so this can run only once per instance.
    /// </summary>
    private void getSpace() {
        if (textMesh == null) {
            return;
        }

        // 先拿到一個a的寬度
        String oldtext = textMesh.text;
        textMesh.text  = "a";
        float aWidth   = tRenderer.bounds.size.x;

        // 再拿到兩個a中間的寬度
        textMesh.text   = "a a";
        float spaceWidth = tRenderer.bounds.size.x - aWidth * 2;

        dict.Add(' ', spaceWidth);
        dict.Add('a', aWidth);

        // 再填會原文
        textMesh.text = oldtext;
	}

    /// <summary>
    /// Kerning between neighbours is not measured, since each character is measured alone. s must
    /// not be null, because ToCharArray is called on it.
    /// </summary>
    public float GetTextWidth(String s) {
        if (textMesh == null) {
            return 0f;
        }

        // 把每個char對應的寬度取出來，加起來，得到寬度了
        char[] cs     = s.ToCharArray();
        float preLength = 0.0f;
        char c;

        String oldtext = textMesh.text;

        for (int i = 0; i < cs.Length; i++) {
            c = cs[i];

            if (dict.ContainsKey(c)) {
                preLength += (float)dict[c];
             } else {
                textMesh.text  = string.Empty + c;

                // 用實驗的方式拿到寬度
                float cWidth   = tRenderer.bounds.size.x;
                dict.Add(c, cWidth);

                preLength += cWidth;
            }
        }

        textMesh.text = oldtext;
        return preLength;
    }

    public float width {
        get {
            if (textMesh == null) {
                return 0f;
            }
            
            // Adds up the character widths of the whole current text, whatever line breaks it
            // contains.
            return GetTextWidth(textMesh.text);
        }
    }

    public float height {
        get {
            if (tRenderer == null) {
                return 0f;
            }

            // The renderer bounds are in world space and cover all lines of the text.
            return tRenderer.bounds.size.y;
        }
    }

    /// <summary>
    /// Character mode drops newlines and yields one entry per character. Word mode turns newlines
    /// into spaces and splits on spaces, so two spaces in a row produce an empty word. Null text
    /// returns null.
    /// </summary>
    private String[] toStringArray(String text) {
        String[] words = null;

        if (text != null) {
            if (bSeperatedByChar) {
                // 切開每個字
                text         = text.Replace("\n", string.Empty);
                char[] chars = text.ToCharArray();
                int index    = 0;

                words        = new String[chars.Length];

                foreach (char c in chars) {
                    words[index++] = c.ToString();
                }
            } else {
                // 切開每個字
                text       = text.Replace("\n", " ");
                words      = text.Split(new char[] {' '});
            }
        } else {
            Utils.logWarning("text is null!");
        }

        return words;
    }

    /// <summary>
    /// Returns the text unchanged when maxWidth is 0 or less, or when the text already fits.
    /// Example in word mode with maxWidth 1.0 and three words 0.4 wide each: the running width goes
    /// 0.4, 0.8, then 1.2, which passes 1.0, so a line break goes before the third word and the
    /// width restarts at 0.4.
    /// </summary>
    public String FitToWidth(String oldText, float maxWidth) {
        if (textMesh == null) {
            return oldText;
        }

        float oldLength = GetTextWidth(oldText);

        if (maxWidth > 0 && oldLength > maxWidth) {
            // 對每個字做檢查    
            String result = string.Empty;

            String[] words       = toStringArray(oldText);
            float currLineLength = 0.0f;
            float wordWidth      = 0.0f;
            String word          = null;

            for (int i = 0; i < words.Length; i ++) {
                word = words[i];
                
                if (dict.ContainsKey(word)) {
                    wordWidth = (float)dict[word];
                } else {
                    if (bSeperatedByChar) {
                        textMesh.text = word;
                    } else {
                        // The leading space is measured together with the word, so the width
                        // includes the separator that is added in front of it.
                        textMesh.text = " " + word;                            
                    }

                    // 用實驗的方式拿到寬度
                    wordWidth     = tRenderer.bounds.size.x;
                    dict.Add(word, wordWidth);

                }

                currLineLength += wordWidth;

                // A first word that is already wider than maxWidth gets a line break placed in
                // front of it.
                if (maxWidth > 0 && currLineLength > maxWidth) {
                    result += "\n";

                    currLineLength = wordWidth;
                } else {
                    if (!bSeperatedByChar) {
                        result += " ";
                    }
                }             

                result += word;
            }

            // In word mode, the first word was given a leading space by the else branch above; it
            // is removed here.
            if (result.StartsWith(" ")) {
                result = result.Substring(1);
            }

            return result;
        } else {
            return oldText;
        }
    }
}
