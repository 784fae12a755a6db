/*
 * Edits a UI mesh so that each quad's texture UV rectangle is stored in the tangents of its six
 * triangle-stream vertices. ModifyMesh reads the whole vertex stream into a static list shared by
 * every instance. It rewrites the tangents six vertices at a time, then replaces the mesh with the
 * edited stream.
 */
using System.Collections.Generic;  
  
namespace UnityEngine.UI  
{  
    [AddComponentMenu("UI/Effects/OutLineMaterial")]  
    public class ShaderOutLine : BaseMeshEffect  
    {  
        static  List<UIVertex> output = new List<UIVertex>();  
  
        public override void ModifyMesh(VertexHelper vh)
        {
            if (!IsActive())
                return;
            vh.GetUIVertexStream(output);
            int vCount = output.Count;
            // Each quad takes six stream entries, or two triangles; entry i+3 starts the second
            // triangle and is used as the corner opposite vert.
            for (int i = 0; i < vCount; i += 6)
            {
                if ((i + 3) >= vCount)
                    break;
                var vert = output[i];
                var vert2 = output[i + 1];
                var vert3 = output[i + 2];
                var vert4 = output[i + 3];
                var vert5 = output[i + 4];
                var vert6 = output[i + 5];
                var beginUV = vert.uv0;
                var endUV = vert4.uv0;
                // Swap the corners if needed so the packed rectangle always starts with the
                // smaller U.
                if (beginUV.x > endUV.x)
                {
                    beginUV = vert4.uv0;
                    endUV = vert.uv0;
                }
                Vector4 uv = new Vector4(beginUV.x, beginUV.y, endUV.x, endUV.y);
                vert.tangent = uv;
                vert2.tangent = uv;
                vert3.tangent = uv;
                vert4.tangent = uv;
                vert5.tangent = uv;
                vert6.tangent = uv;
                // UIVertex is a struct, so the edited copies must be written back into the list.
                output[i] = vert;
                output[i + 1] = vert2;
                output[i + 2] = vert3;
                output[i + 3] = vert4;
                output[i + 4] = vert5;
                output[i + 5] = vert6;
            }
            // Clear first, or the original geometry would remain alongside the edited stream.
            vh.Clear();
            vh.AddUIVertexTriangleStream(output);
        }
    }  
}  
