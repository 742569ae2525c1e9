// Stand-in for 2D Toolkit (tk2d) as the game calls it: sprites with a blank placeholder definition
// (carrying the game's interactive point and zone fields), animated sprites advanced by the frame loop,
// tile map, static sprite batcher, text mesh, camera and sprite collection.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

/// <summary>
/// Imitates the 2D Toolkit classes the game calls, keeping only the fields and calls it reads.
/// Sprites without a collection hand out a one-entry placeholder collection built from their own
/// fields. Animated sprites step through frames and fire frame and completion callbacks only when
/// advanced. The other components keep bare state.
/// </summary>
[Serializable]
public class tk2dSpriteDefinition
{
    public enum InteractiveZoneType { None, Set }
    public string name;
    public Vector2 size;
    public Vector2 interactivePoint;
    public InteractiveZoneType interactiveZoneType;
    public Vector2 interactiveZoneMin;
    public Vector2 interactiveZoneMax;
}

public class tk2dSpriteCollectionData
{
    public string name;
    public tk2dSpriteDefinition[] spriteDefinitions;
}

public class tk2dSpriteCollection : MonoBehaviour { }
public class tk2dStaticSpriteBatcher : MonoBehaviour { }
public class tk2dCamera : MonoBehaviour { }

public class tk2dBaseSprite : MonoBehaviour
{
    public int spriteId;
    // The blank placeholder definition used while no art is given.
    public Vector2 size = new Vector2(32, 32);
    public Vector2 interactivePoint;
    public Vector2 zoneMin;
    public Vector2 zoneMax;
    public tk2dSpriteCollectionData m_Collection;

    public tk2dSpriteCollectionData collection
    {
        get
        {
            if (m_Collection != null) return m_Collection;
            tk2dSpriteDefinition blank = new tk2dSpriteDefinition
            {
                name = "blank", size = size, interactivePoint = interactivePoint, interactiveZoneMin = zoneMin, interactiveZoneMax = zoneMax,
                interactiveZoneType = zoneMin == zoneMax ? tk2dSpriteDefinition.InteractiveZoneType.None : tk2dSpriteDefinition.InteractiveZoneType.Set
            };
            return new tk2dSpriteCollectionData { name = "blank", spriteDefinitions = new[] { blank } };
        }
    }
    public tk2dSpriteCollectionData Collection { get { return collection; } }
    public tk2dSpriteDefinition GetDefinition() { return collection.spriteDefinitions[spriteId]; }
}

public class tk2dSprite : tk2dBaseSprite { }

[Serializable]
public class tk2dSpriteAnimationFrame
{
    public bool triggerEvent;
}

[Serializable]
public class tk2dSpriteAnimationClip
{
    public enum WrapMode { Loop, Once }
    public string name;
    public float fps = 10;
    public WrapMode wrapMode = WrapMode.Loop;
    public tk2dSpriteAnimationFrame[] frames = new tk2dSpriteAnimationFrame[0];
}

[Serializable]
public class tk2dSpriteAnimation
{
    public tk2dSpriteAnimationClip[] clips = new tk2dSpriteAnimationClip[0];
}

public class tk2dAnimatedSprite : tk2dSprite
{
    public delegate void AnimationCompleteDelegate(tk2dAnimatedSprite sprite, int clipId);
    public delegate void AnimationEventDelegate(tk2dAnimatedSprite sprite, tk2dSpriteAnimationClip clip, tk2dSpriteAnimationFrame frame, int frameNum);

    public tk2dSpriteAnimation anim = new tk2dSpriteAnimation();
    public int clipId;
    public AnimationCompleteDelegate animationCompleteDelegate;
    public AnimationEventDelegate animationEventDelegate;

    bool m_Playing;
    bool m_Paused;
    float m_Time;
    int m_Frame = -1;

    public tk2dSpriteAnimationClip CurrentClip { get { return anim.clips.Length > clipId && clipId >= 0 ? anim.clips[clipId] : null; } }
    public bool Paused { get { return m_Paused; } }

    /// <summary>Adds a clip: "name:frames:fps[:once][:eventFrame]".</summary>
    public void AddClip(string spec)
    {
        string[] p = spec.Split(':');
        tk2dSpriteAnimationClip clip = new tk2dSpriteAnimationClip
        {
            name = p[0], fps = float.Parse(p[2], CultureInfo.InvariantCulture),
            wrapMode = p.Length > 3 && p[3] == "once" ? tk2dSpriteAnimationClip.WrapMode.Once : tk2dSpriteAnimationClip.WrapMode.Loop,
            frames = Enumerable.Range(0, int.Parse(p[1])).Select(i => new tk2dSpriteAnimationFrame { triggerEvent = p.Length > 4 && int.Parse(p[4]) == i }).ToArray()
        };
        anim.clips = anim.clips.Concat(new[] { clip }).ToArray();
    }

    public int GetClipIdByName(string name)
    {
        return Array.FindIndex(anim.clips, c => c.name == name);
    }

    public void Play() { Play(clipId, 0); }
    public void Play(string name) { Play(GetClipIdByName(name), 0); }
    public void Play(tk2dSpriteAnimationClip clip, float clipStartTime) { Play(Array.IndexOf(anim.clips, clip), clipStartTime); }
    public void Play(int id, float clipStartTime)
    {
        if (id < 0 || id >= anim.clips.Length) return;
        clipId = id;
        m_Time = clipStartTime;
        m_Frame = -1;
        m_Playing = true;
        m_Paused = false;
    }
    public void Pause() { m_Paused = true; }
    public void Resume() { m_Paused = false; }

    internal void Advance(float deltaTime)
    {
        tk2dSpriteAnimationClip clip = CurrentClip;
        if (!m_Playing || m_Paused || clip == null || clip.frames.Length == 0) return;
        m_Time += deltaTime;
        int frame = (int)(m_Time * clip.fps);
        bool once = clip.wrapMode == tk2dSpriteAnimationClip.WrapMode.Once;
        for (int f = m_Frame + 1; f <= frame && (!once || f < clip.frames.Length); ++f)
        {
            int index = f % clip.frames.Length;
            if (clip.frames[index].triggerEvent && animationEventDelegate != null) animationEventDelegate(this, clip, clip.frames[index], index);
        }
        m_Frame = frame;
        if (once && frame >= clip.frames.Length && m_Playing && CurrentClip == clip)
        {
            m_Playing = false;
            if (animationCompleteDelegate != null) animationCompleteDelegate(this, clipId);
        }
    }
}

public class tk2dTileMap : MonoBehaviour
{
    public enum BuildFlags { Default, EditMode, ForceBuild }
    public int width = 32;
    public int height = 32;
    public int partitionSizeX = 32;
    public int partitionSizeY = 32;
    public bool built;
    /// <summary>
    /// Ignores the flags and only sets built, unlike 2D Toolkit, whose Build generates the tile
    /// map's render and collider data.
    /// </summary>
    public void Build(BuildFlags flags) { built = true; }
}

public class tk2dTextMesh : MonoBehaviour
{
    public string text = "";
    public Color color = Color.white;
    public string committedText = "";
    /// <summary>
    /// Only copies text into committedText, unlike 2D Toolkit, whose Commit rebuilds the text mesh.
    /// </summary>
    public void Commit() { committedText = text; }
}
