/*
 * Draws text as child sprite objects under this object, one object per glyph. setValue shows an
 * integer with numberSprites, placing digits leftward from the least significant one, with widths
 * labelSize and number1Size. setStringValue shows a string: it looks each character up in a width
 * table built on first use and takes sprites from GlobalSettings.instance.characterSprites. Both
 * methods destroy the previous glyphs first and give each new glyph this object's sorting layer
 * and order. Both finish by resetting scales through setScale.
 */
using UnityEngine;
using System.Collections.Generic;

public class TextComponent : MonoBehaviour {

    public Sprite[] numberSprites;

    public GameObject digitPrefab;

    /// <summary>
    /// Glyph objects now on screen; each set call rebuilds this list from empty.
    /// </summary>
    protected List<GameObject> digits = new List<GameObject>();
    public float labelSize = 20;
    public float number1Size = 20;

    public enum ALIGN {CENTER, LEFT, RIGHT}
    public ALIGN align;

    public Color color = new Color(1,1,1,1);

    public int value;

    private float totalSize;

    private string stringValue = string.Empty;

    /// <summary>
    /// A character's position in this list is its sprite index in characterSprites; characters not
    /// in the list, such as lowercase letters, aren't drawn.
    /// </summary>
    private char[] characters = { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9', 'A', 'B', 'C', 'D', 'E', 'F', 'G', 'H', 'I', 'J', 'K', 'L', 'M', 'N', 'O', 'P', 'Q', 'R', 'S', 'T', 'U', 'V', 'W', 'X', 'Y', 'Z', '.', ',', '£', '$', '€', '¥' };

    public Dictionary<char,InfoChar> indexes = new Dictionary<char,InfoChar>();

    public struct InfoChar
    {
        public int index;
        public float size;
    }


	void Start () {}

    void setIndexes()
    {
        // Built only once, since Dictionary.Add throws on a duplicate key and a second pass would
        // fail.
        if(indexes.Count > 0)
        {
            return;
        }
     
        for(int i = 0; i < characters.Length; i++)
        {
            InfoChar info = new InfoChar();

            info.index = i;
            // Widths in local units: 0.375 by default, half that for '1', 0.625 for M and W, and
            // 0.125 for I, '.' and ','.
            info.size = 0.375f;

            if(characters[i] == '1')
            {
                info.size = 0.375f / 2;
            }
            else if (characters[i] == 'M'|| characters[i] == 'W')
            {
                info.size = 0.625f;
            }
            else if (characters[i] == 'I')
            {
                info.size = 0.125f;
            }
            else if (characters[i] == '.' || characters[i] == ',')
            {
                info.size = 0.125f;
            }

            indexes.Add(characters[i], info);
        }
    }

    public void setStringValue(string v)
    {
        setIndexes();

        stringValue = v;

        for (int n=0; n < digits.Count;n++)
        {
            // Destroy takes effect at the end of the frame, so the renderers are hidden first to
            // keep old and new glyphs from showing together.
            digits[n].GetComponent<Renderer>().enabled = false;
            Destroy(digits[n]);
        }
        digits.Clear();

        float xOffset = 0;
        float yOffset = 0;
        if (align == ALIGN.LEFT)
        {
            // LEFT starts half a default width in, which puts the left edge of a default-width
            // first glyph at 0.
            xOffset = 0.1875f;
        }

        float total = 0;
        
         
        int index = 0;

        for(int i =0;i < v.Length; i++)
        {
            char character = v[i];
            if (character == ' ')
            {
                // A space moves on by one default width without creating a glyph.
                xOffset += 0.375f;
                total += 0.375f;
                continue;
            }

            // Glyphs are placed at their centres: half the width is added before a glyph, and half
            // plus a 0.0625 gap after it. Example for "1M": '1' sits at 0 and the offset becomes
            // 0.15625. 'M' sits at 0.46875 and the total ends at 0.84375, so CENTER shifts every
            // glyph by -0.421875.
            if(i > 0 && indexes.ContainsKey(character))
            {
                xOffset += indexes[character].size / 2;
                total += indexes[character].size / 2;
            }

            yOffset = 0;

            if (indexes.ContainsKey(character) == false)
            {
                continue;
            }

            int indextex = indexes[character].index;

            GameObject go = (GameObject)Instantiate(digitPrefab);

            go.transform.parent = this.gameObject.transform;
            
            digits.Add(go);

            // index counts only the glyphs created, so digits[index] is the object just added even
            // when spaces or unknown characters were skipped.
            SpriteRenderer sr = digits[index].GetComponent<Renderer>() as SpriteRenderer;
            sr.sprite = GlobalSettings.instance.characterSprites[indextex];
            sr.enabled = true;
            sr.color = color;

            Vector2 offset = new Vector2(xOffset, yOffset);

            digits[index].transform.localPosition = offset;

            xOffset += indexes[character].size / 2 + 0.0625f;
            total += indexes[character].size / 2 + 0.0625f;

            // Requires a SpriteRenderer on this object; each glyph draws in that renderer's layer
            // and order.
            digits[index].GetComponent<SpriteRenderer>().sortingLayerID = GetComponent<SpriteRenderer>().sortingLayerID;
            digits[index].GetComponent<SpriteRenderer>().sortingOrder = GetComponent<SpriteRenderer>().sortingOrder;

            index++;
        }

        if (align == ALIGN.CENTER)
        {
            for (int i = 0; i < digits.Count; i++)
            {
                digits[i].transform.Translate(new Vector2(-total / 2, 0));
            }
        }

        totalSize = total;

        setScale(1);
    }


    public float getTotalSize()
    {
        return totalSize;
    }
    
    public int getLength()
    {
        return stringValue.Length;
    }

    public void setValue(int v, float scale = 1)
    {
        value = v;

        int count = 0;

        for (int i = 0; i < digits.Count; i++)
        {
            digits[i].GetComponent<Renderer>().enabled = false;
            Destroy(digits[i]);
        }
        digits.Clear();

        // Zero gets a single '0' glyph because the loop below makes none for it; a negative value
        // gets no glyphs at all.
        if(v == 0)
        {
            int digit = v % 10;

            if (count >= digits.Count)
            {
                GameObject go = (GameObject)Instantiate(digitPrefab);

                go.transform.parent = this.gameObject.transform;
            
                digits.Add(go);
            }

            SpriteRenderer sr = digits[count].GetComponent<Renderer>() as SpriteRenderer;
            sr.sprite = numberSprites[digit];
            sr.enabled = true;
            sr.color = color;
        }
        else
        {
            // Digits are filled least significant first: 205 gives 5, 0, 2.
            while (v > 0)
            {
                int digit = v % 10;

                if (count >= digits.Count)
                {
                    GameObject go = (GameObject)Instantiate(digitPrefab);

                    go.transform.parent = this.gameObject.transform;
            
                    digits.Add(go);
                }

                SpriteRenderer sr = digits[count].GetComponent<Renderer>() as SpriteRenderer;
                sr.sprite = numberSprites[digit];
                sr.enabled = true;
                sr.color = color;

                v /= 10;
                count++;
            }
        }

        // xPos grows leftward, and the step between two neighbours is half of each one's width.
        // Example with labelSize 20 and value 205: xPos is 0, 20, 40, so RIGHT places the digits
        // at 0, -20, -40. CENTER adds 20 (20, 0, -20) and LEFT adds 40 (40, 20, 0). These shifts
        // use labelSize for every digit, so narrower '1' glyphs move the result off exact centring
        // or left alignment.
        float xPos = 0;
        for (int i = 0; i < digits.Count; i++)
        {
            if (i > 0)
            {
                SpriteRenderer sr = digits[i].GetComponent<Renderer>() as SpriteRenderer;
                // A '1' is recognised by its sprite and takes number1Size.
                if (sr.sprite != numberSprites[1])
                {
                    xPos += labelSize / 2;
                }
                else
                {
                    xPos += number1Size / 2;
                }
            }

            if (align == ALIGN.CENTER)
            {
                digits[i].transform.localPosition = new Vector2(-xPos,0) + new Vector2((digits.Count - 1) * labelSize / 2, 0);
            }
            else if (align == ALIGN.LEFT)
            {
                digits[i].transform.localPosition = new Vector2(-xPos,0) + new Vector2((digits.Count - 1) * labelSize, 0);
            }
            else if (align == ALIGN.RIGHT)
            {
                digits[i].transform.localPosition = new Vector2(-xPos, 0);
            }

            digits[i].GetComponent<SpriteRenderer>().sortingLayerID = GetComponent<SpriteRenderer>().sortingLayerID;
            digits[i].GetComponent<SpriteRenderer>().sortingOrder = GetComponent<SpriteRenderer>().sortingOrder;

            SpriteRenderer sr1 = digits[i].GetComponent<Renderer>() as SpriteRenderer;
            if (sr1.sprite != numberSprites[1])
            {
                xPos += labelSize / 2;
            }
            else
            {
                xPos += number1Size / 2;
            }
        }

        // Digit scales and this object's scale are reset to 1 first, so a scale from an earlier
        // call is dropped unless it is passed again.
        setScale(1);

        if(scale != 1)
        {
            setScale2(scale);
        }
    }

    public int getValue()
    {
        return value;
    }

    public string getStringValue()
    {
        return stringValue;
    }

    public void setVisible(bool v)
    {
        for (int i = 0; i < digits.Count; i++)
        {
            digits[i].gameObject.SetActive(v);
        }
    }

    public void setScale(float s)
    {
        for (int i = 0; i < digits.Count; i++)
        {
            Vector3 scale = digits[i].transform.localScale;
            scale.x = s;
            scale.y = s;
            // This object's own scale is reset to one inside the loop, so the reset happens only
            // when there are glyphs.
            transform.localScale = Vector3.one;

            digits[i].transform.localScale = scale;
        }
    }

    /// <summary>
    /// Scales the whole label through this object's transform rather than each glyph.
    /// </summary>
    public void setScale2(float f)
    {
        Vector3 scale = transform.localScale;
        scale.x = f;
        scale.y = f;
        transform.localScale = scale;
    }
}
