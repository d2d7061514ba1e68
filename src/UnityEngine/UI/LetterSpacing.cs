/*
 * Adds letter spacing to a UI Text by moving the vertices of each character quad sideways. The
 * mesh effect reads the triangle stream and offsets each six-vertex quad by a distance tied to its
 * position in the line. The shift is scaled by font size and by the text's horizontal alignment,
 * then written back into the mesh. The text is split on '\n' so each line is handled separately.
 */
using System.Collections.Generic;
using UnityEngine;

namespace UnityEngine.UI
{
    [AddComponentMenu("UI/Effects/Letter Spacing", 14)]
    public class LetterSpacing : BaseMeshEffect
    {
        [SerializeField]
        private float m_spacing;

        protected LetterSpacing()
        { }

        public float spacing
        {
            get { return m_spacing; }
            set
            {
                // An unchanged value returns early. Otherwise the graphic's vertices are marked
                // dirty, so the mesh is rebuilt with the new spacing.
                if (m_spacing == value)
                    return;
                m_spacing = value;

                if (graphic != null)
                    graphic.SetVerticesDirty();
            }
        }

        public override void ModifyMesh(VertexHelper vh)
        {
            if (!IsActive())
                return;

            List<UIVertex> verts = new List<UIVertex>();
            // The stream is a triangle list with six vertices per character quad, which is why it
            // is rebuilt with AddUIVertexTriangleStream.
            vh.GetUIVertexStream(verts);

            ModifyVertices(verts);

            vh.Clear();
            vh.AddUIVertexTriangleStream(verts);
        }

        public void ModifyVertices(List<UIVertex> verts)
        {
            if (!IsActive())
                return;

            // The effect works only with a Text on the same object. Without one, it warns and
            // leaves the vertices unchanged.
            Text text = GetComponent<Text>();

            if (text == null)
            {
                Debug.LogWarning("LetterSpacing: Missing Text component");
                return;
            }

            string[] lines = text.text.Split('\n');
            // Spacing is a percentage of the font size. A spacing of 10 at font size 40 gives a
            // shift of 4 units per letter.
            float letterOffset = spacing * text.fontSize / 100;

            float horizontalFactor = 0;
            int childQuadCounter = 0;

            // 0 leaves left-aligned text anchored at the left. 0.5 keeps centered text centered. 1
            // keeps the right edge in place.
            switch (text.alignment)
            {
                case TextAnchor.MiddleLeft:
                case TextAnchor.LowerLeft:
                case TextAnchor.UpperLeft:
                    horizontalFactor = 0;
                    break;
                case TextAnchor.MiddleCenter:
                case TextAnchor.LowerCenter:
                case TextAnchor.UpperCenter:
                    horizontalFactor = 0.5f;
                    break;
                case TextAnchor.MiddleRight:
                case TextAnchor.LowerRight:
                case TextAnchor.UpperRight:
                    horizontalFactor = 1f;
                    break;
            }

            for (int i = 0; i < lines.Length; i++)
            {
                string line = lines[i];
                // For a centered 5-letter line with a 4-unit shift, this is 8. The letters then
                // move by -8, -4, 0, 4 and 8, which keeps the line balanced.
                float horizontalOffset = (line.Length - 1) * letterOffset * horizontalFactor;

                for (int j = 0; j < line.Length; j++)
                {
                    int index = childQuadCounter * 6;
                    int index1 = childQuadCounter * 6 + 1;
                    int index2 = childQuadCounter * 6 + 2;
                    int index3 = childQuadCounter * 6 + 3;
                    int index4 = childQuadCounter * 6 + 4;
                    int index5 = childQuadCounter * 6 + 5;

                    // Stops as soon as the counted characters outrun the vertices, so the list is
                    // never read past its end.
                    if (index5 > verts.Count - 1)
                        return;

                    Vector3 letterShift;
                    UIVertex v = verts[index];
                    UIVertex v1 = verts[index1];
                    UIVertex v2 = verts[index2];
                    UIVertex v3 = verts[index3];
                    UIVertex v4 = verts[index4];
                    UIVertex v5 = verts[index5];

                    letterShift = Vector3.right * (letterOffset * j - horizontalOffset);

                    v.position += letterShift;
                    v1.position += letterShift;
                    v2.position += letterShift;
                    v3.position += letterShift;
                    v4.position += letterShift;
                    v5.position += letterShift;

                    verts[index] = v;
                    verts[index1] = v1;
                    verts[index2] = v2;
                    verts[index3] = v3;
                    verts[index4] = v4;
                    verts[index5] = v5;
                    childQuadCounter ++;
                }
                // Counts one quad for the '\n' removed by Split, keeping the counter aligned with
                // the mesh for the next line.
                childQuadCounter ++; // new line
            }
        }
    }
}
