/*
 * Lazily created singleton that caches sprite animations by name. The first request for a name
 * loads 8 frames from Resources, builds a SpriteChunk with a 0.05 s frame delay and stores it.
 * Later requests return the cached chunk.
 */
using UnityEngine;
using System.Collections.Generic;

// 스프라이트 애니메이션 테이블. 프레임은 Resources/Sprites/SA/<이름>_<번호>
public class SADataTable
{
    private const int FRAME_COUNT = 8;
    private const float FRAME_DELAY = 0.05f;

    private static SADataTable s_Instance = null;
    private Dictionary<SABubble, SpriteChunk> dicChunk = new Dictionary<SABubble, SpriteChunk>();

    public static SADataTable Instance
    {
        get
        {
            if (s_Instance == null)
                s_Instance = new SADataTable();
            return s_Instance;
        }
    }

    public SpriteChunk GetSpriteAnimation(SABubble _eName)
    {
        SpriteChunk sprChunk;
        if (dicChunk.TryGetValue(_eName, out sprChunk) == false)
        {
            List<Sprite> listFrame = new List<Sprite>();
            for (int i = 0; i < FRAME_COUNT; i++)
            {
                // The path is the enum name, an underscore and the frame number, 0 to 7. For a
                // name X, that is "Sprites/SA/X_0" through "Sprites/SA/X_7".
                listFrame.Add((Sprite)Resources.Load("Sprites/SA/" + _eName.ToString() + "_" + i, typeof(Sprite)));
            }
            sprChunk = new SpriteChunk(listFrame, FRAME_DELAY);
            dicChunk.Add(_eName, sprChunk);
        }
        return sprChunk;
    }
}
