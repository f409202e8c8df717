// Stand-in for the Unity engine: built-in components that hold their state (no renderer, no audio device),
// the camera's projection, animation state that moves with time, textures and sphere physics.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public float fieldOfView = 60f, depth, orthographicSize = 5f;
		public bool orthographic;
		public Rect rect = new Rect(0, 0, 1, 1);
		public Rect pixelRect { get { return new Rect(rect.x * Screen.width, rect.y * Screen.height, rect.width * Screen.width, rect.height * Screen.height); } }
		public float aspect { get { Rect p = pixelRect; return p.height > 0 ? p.width / p.height : 1f; } }

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 v = transform.InverseTransformDirection(position - transform.position);
			Rect p = pixelRect;
			float h = orthographic ? orthographicSize : Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * v.z;
			float nx = h == 0 ? 0 : v.x / (h * aspect), ny = h == 0 ? 0 : v.y / h;
			return new Vector3(p.x + (nx + 1f) * 0.5f * p.width, p.y + (ny + 1f) * 0.5f * p.height, v.z);
		}
		public Ray ScreenPointToRay(Vector3 position)
		{
			Rect p = pixelRect;
			float nx = (position.x - p.x) / p.width * 2f - 1f, ny = (position.y - p.y) / p.height * 2f - 1f;
			if (orthographic)
				return new Ray(transform.position + transform.rotation * new Vector3(nx * orthographicSize * aspect, ny * orthographicSize, 0), transform.forward);
			float h = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
			return new Ray(transform.position, transform.rotation * new Vector3(nx * h * aspect, ny * h, 1f));
		}
	}

	/// <summary>
	/// Empty here; Unity's GUILayer also offers HitTest for GUI elements.
	/// </summary>
	public sealed class GUILayer : Behaviour { }
	public sealed class GUIText : Behaviour
	{
		public string text = "";
		public Color color = Color.white;
		public int fontSize;
	}
	public sealed class GUITexture : Behaviour
	{
		public Texture texture;
		public Color color = new Color(0.5f, 0.5f, 0.5f, 0.5f);
	}
	public static class GUI
	{
		/// Stand-in only: the last texture DrawTexture drew, and where.
		public static Texture drawnTexture;
		public static Rect drawnRect;
		public static void DrawTexture(Rect position, Texture image) { drawnRect = position; drawnTexture = image; }
	}

	public class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
		public FilterMode filterMode;
		public TextureWrapMode wrapMode;
	}
	public enum FilterMode { Point, Bilinear, Trilinear }
	public enum TextureWrapMode { Repeat, Clamp }

	public class Texture2D : Texture
	{
		Color[] pixels;
		public Texture2D(int width, int height) { Resize(width, height); }
		public bool Resize(int width, int height)
		{
			base.width = width;
			base.height = height;
			pixels = new Color[width * height];
			return true;
		}
		/// <summary>
		/// Coordinates outside the texture are always clamped here, whereas Unity clamps or repeats
		/// them according to wrapMode.
		/// </summary>
		public Color GetPixel(int x, int y) { return pixels[Mathf.Clamp(y, 0, height - 1) * width + Mathf.Clamp(x, 0, width - 1)]; }
		public void SetPixel(int x, int y, Color c) { if (x >= 0 && y >= 0 && x < width && y < height) pixels[y * width + x] = c; }
		public Color[] GetPixels() { return (Color[])pixels.Clone(); }
		public void SetPixels(Color[] colors) { Array.Copy(colors, pixels, Math.Min(colors.Length, pixels.Length)); }
		public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
		{
			for (int j = 0; j < blockHeight; j++) for (int i = 0; i < blockWidth; i++) SetPixel(x + i, y + j, colors[j * blockWidth + i]);
		}
		public void Apply() { }
		public void Apply(bool updateMipmaps) { }
		/// <summary>
		/// Does nothing, since pixels live only in this array, and makeNoLongerReadable is ignored,
		/// so GetPixels keeps working afterwards, unlike Unity, where reading a texture made
		/// unreadable throws.
		/// </summary>
		public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }

		// Places the textures in rows (tallest first) with padding, shrinking the atlas to what they fill; returns UV rects.
		public Rect[] PackTextures(Texture2D[] textures, int padding, int maximumAtlasSize, bool makeNoLongerReadable)
		{
			int[] order = new int[textures.Length];
			for (int i = 0; i < order.Length; i++) order[i] = i;
			Array.Sort(order, (a, b) => textures[b].height.CompareTo(textures[a].height));
			int[] xs = new int[textures.Length], ys = new int[textures.Length];
			int x = 0, y = 0, rowHeight = 0, usedWidth = 0;
			foreach (int i in order)
			{
				Texture2D t = textures[i];
				if (x > 0 && x + t.width > maximumAtlasSize) { x = 0; y += rowHeight + padding; rowHeight = 0; }
				xs[i] = x; ys[i] = y;
				x += t.width + padding;
				usedWidth = Math.Max(usedWidth, x - padding);
				rowHeight = Math.Max(rowHeight, t.height);
			}
			int w = PowerOfTwo(usedWidth), h = PowerOfTwo(y + rowHeight);
			// Unity scales textures down when they do not fit in maximumAtlasSize; here the atlas
			// is only clamped to that size, and SetPixel drops pixels beyond it. For example, two
			// 300-wide textures with padding 2 and a maximum of 2048 fill 602, which rounds up to
			// 1024.
			Resize(Math.Min(w, maximumAtlasSize), Math.Min(h, maximumAtlasSize));
			Rect[] rects = new Rect[textures.Length];
			for (int i = 0; i < textures.Length; i++)
			{
				Texture2D t = textures[i];
				SetPixels(xs[i], ys[i], t.width, t.height, t.GetPixels());
				rects[i] = new Rect((float)xs[i] / width, (float)ys[i] / height, (float)t.width / width, (float)t.height / height);
			}
			return rects;
		}
		static int PowerOfTwo(int n) { int p = 1; while (p < n) p <<= 1; return p; }

		// A real PNG: RGBA, 8 bits a channel, rows top-down, zlib-compressed with System.IO.Compression.
		public byte[] EncodeToPNG()
		{
			MemoryStream raw = new MemoryStream();
			for (int y = height - 1; y >= 0; y--)
			{
				raw.WriteByte(0);
				for (int x = 0; x < width; x++)
				{
					Color c = pixels[y * width + x];
					foreach (float f in new[] { c.r, c.g, c.b, c.a }) raw.WriteByte((byte)Mathf.RoundToInt(Mathf.Clamp01(f) * 255f));
				}
			}
			byte[] data = raw.ToArray();
			MemoryStream z = new MemoryStream();
			z.WriteByte(0x78); z.WriteByte(0x9C);
			using (DeflateStream d = new DeflateStream(z, CompressionMode.Compress, true)) d.Write(data, 0, data.Length);
			uint a = 1, b = 0;
			foreach (byte v in data) { a = (a + v) % 65521; b = (b + a) % 65521; }
			WriteInt(z, (b << 16) | a);
			MemoryStream png = new MemoryStream();
			png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
			MemoryStream ihdr = new MemoryStream();
			WriteInt(ihdr, (uint)width); WriteInt(ihdr, (uint)height);
			ihdr.Write(new byte[] { 8, 6, 0, 0, 0 }, 0, 5);
			Chunk(png, "IHDR", ihdr.ToArray());
			Chunk(png, "IDAT", z.ToArray());
			Chunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}
		static void WriteInt(Stream s, uint v) { s.WriteByte((byte)(v >> 24)); s.WriteByte((byte)(v >> 16)); s.WriteByte((byte)(v >> 8)); s.WriteByte((byte)v); }
		static void Chunk(Stream s, string type, byte[] data)
		{
			WriteInt(s, (uint)data.Length);
			byte[] body = new byte[4 + data.Length];
			for (int i = 0; i < 4; i++) body[i] = (byte)type[i];
			Array.Copy(data, 0, body, 4, data.Length);
			s.Write(body, 0, body.Length);
			uint crc = 0xFFFFFFFF;
			foreach (byte v in body) { crc ^= v; for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1; }
			WriteInt(s, ~crc);
		}
	}

	public class Material : Object
	{
		readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
		readonly Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();
		public Material() { }
		public Material(Material source) { if (source != null) { foreach (var kv in source.colors) colors[kv.Key] = kv.Value; foreach (var kv in source.offsets) offsets[kv.Key] = kv.Value; } }
		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Color GetColor(string propertyName) { Color c; return colors.TryGetValue(propertyName, out c) ? c : Color.white; }
		public void SetColor(string propertyName, Color color) { colors[propertyName] = color; }
		public Vector2 GetTextureOffset(string propertyName) { Vector2 v; return offsets.TryGetValue(propertyName, out v) ? v : Vector2.zero; }
		public void SetTextureOffset(string propertyName, Vector2 offset) { offsets[propertyName] = offset; }
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		Material ownMaterial;
		public Material sharedMaterial;
		public Material material
		{
			get { if (ownMaterial == null) ownMaterial = new Material(sharedMaterial); return ownMaterial; }
			set { ownMaterial = value; }
		}
	}
	public class MeshRenderer : Renderer { }
	public sealed class LineRenderer : Renderer
	{
		public Vector3[] positions = new Vector3[2];
		public float startWidth, endWidth;
		public void SetPosition(int index, Vector3 position) { positions[index] = position; }
		public void SetWidth(float start, float end) { startWidth = start; endWidth = end; }
	}

	public sealed class AudioClip : Object
	{
		public float length;
		public static AudioClip Create(string name, float length) { return new AudioClip { name = name, length = length }; }
	}
	public sealed class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public bool mute, loop;
		float startedAt = -1f;
		/// Stand-in only: every clip this source sounded, in order (Play and PlayOneShot).
		public readonly List<AudioClip> played = new List<AudioClip>();
		public bool isPlaying
		{
			get { return startedAt >= 0f && (loop || clip == null || clip.length <= 0f || Time.unscaledTime - startedAt < clip.length); }
		}
		public float time { get { return isPlaying ? Time.unscaledTime - startedAt : 0f; } }
		public void Play() { startedAt = Time.unscaledTime; played.Add(clip); }
		public void Stop() { startedAt = -1f; }
		public void PlayOneShot(AudioClip clip) { played.Add(clip); }
		public void PlayOneShot(AudioClip clip, float volumeScale) { played.Add(clip); }
	}

	public enum WrapMode { Default = 0, Once = 1, Loop = 2, ClampForever = 8 }

	public sealed class AnimationClip : Object
	{
		public float length;
		public WrapMode wrapMode;
	}
	public sealed class AnimationState
	{
		public AnimationClip clip { get; internal set; }
		public string name { get; internal set; }
		public float time, speed = 1f;
		public bool enabled;
		public WrapMode wrapMode;
		public float length { get { return clip != null ? clip.length : 0f; } }
		public float normalizedTime { get { return length > 0f ? time / length : 0f; } set { time = value * length; } }
		public static implicit operator bool(AnimationState s) { return s != null; }
	}

	// Holds clips and their states by name; playing states move by speed each frame, by their clip's wrap mode.
	public sealed class Animation : Behaviour, IEnumerable
	{
		public AnimationClip clip;
		List<AnimationState> states = new List<AnimationState>();
		/// Stand-in only: the times Sample was called, so a pose can be seen.
		public int sampled;

		public AnimationState this[string name] { get { return states.Find(s => s.name == name); } }
		public IEnumerator GetEnumerator() { return states.GetEnumerator(); }
		public int GetClipCount() { return states.Count; }
		public void AddClip(AnimationClip clip, string newName)
		{
			if (clip == null) return;
			RemoveClip(newName);
			states.Add(new AnimationState { clip = clip, name = newName, wrapMode = clip.wrapMode });
		}
		public void RemoveClip(string clipName) { states.RemoveAll(s => s.name == clipName); }
		public void RemoveClip(AnimationClip clip) { states.RemoveAll(s => s.clip == clip); }
		public AnimationClip GetClip(string name) { AnimationState s = this[name]; return s != null ? s.clip : null; }
		public bool isPlaying { get { return states.Exists(s => s.enabled); } }
		public bool IsPlaying(string name) { AnimationState s = this[name]; return s != null && s.enabled; }
		public bool Play() { return clip != null && Play(Default()); }
		public bool Play(string name)
		{
			AnimationState s = this[name];
			if (s == null) return false;
			// Every other state is stopped, while Unity's Play by default stops only the states on
			// the same layer; layers are not modelled here.
			foreach (AnimationState o in states) if (o != s) { o.enabled = false; o.time = 0f; }
			if (!s.enabled) s.time = s.speed < 0 ? s.length : 0f;
			s.enabled = true;
			return true;
		}
		public void CrossFade(string name) { Play(name); }
		/// <summary>
		/// Switches at once, as Play does, whereas Unity blends over fadeLength.
		/// </summary>
		public void CrossFade(string name, float fadeLength) { Play(name); }
		public void Stop() { foreach (AnimationState s in states) { s.enabled = false; s.time = 0f; } }
		public void Stop(string name) { AnimationState s = this[name]; if (s != null) { s.enabled = false; s.time = 0f; } }
		public void Sample() { sampled++; }
		string Default()
		{
			AnimationState s = states.Find(x => x.clip == clip);
			if (s == null) { AddClip(clip, clip.name); s = this[clip.name]; }
			return s.name;
		}

		internal static void Advance(float dt)
		{
			foreach (Animation a in Object.FindObjectsOfType(typeof(Animation)))
			{
				if (!a.enabled) continue;
				foreach (AnimationState s in a.states)
				{
					if (!s.enabled) continue;
					s.time += dt * s.speed;
					if (s.wrapMode == WrapMode.Loop && s.length > 0f) s.time = Mathf.Repeat(s.time, s.length);
					else if (s.wrapMode != WrapMode.ClampForever && (s.time > s.length || s.time < 0f)) { s.enabled = false; s.time = 0f; }
				}
			}
		}
		internal void CopyStates()
		{
			List<AnimationState> copy = new List<AnimationState>();
			foreach (AnimationState s in states) copy.Add(new AnimationState { clip = s.clip, name = s.name, time = s.time, speed = s.speed, wrapMode = s.wrapMode, enabled = s.enabled });
			states = copy;
		}
	}

	public sealed class Rigidbody : Component
	{
		public Vector3 velocity;
		public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }
		public bool isKinematic, useGravity = true;
	}
	public class Collider : Component
	{
		public bool enabled = true, isTrigger;
		public Vector3 center;
		internal virtual float Radius { get { return 0.5f; } }
		internal float WorldRadius { get { Vector3 s = transform.lossyScale; return Radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z))); } }
		internal Vector3 WorldCenter { get { return transform.TransformPoint(center); } }
		internal readonly HashSet<Collider> touching = new HashSet<Collider>();
	}
	public sealed class SphereCollider : Collider
	{
		public float radius = 0.5f;
		internal override float Radius { get { return radius; } }
	}

	public struct RaycastHit
	{
		public Vector3 point;
		public Collider collider { get; internal set; }
		public Transform transform { get { return collider != null ? collider.transform : null; } }
	}

	public static class Physics
	{
		static List<Collider> Colliders()
		{
			List<Collider> list = new List<Collider>();
			foreach (Object o in Object.FindObjectsOfType(typeof(Collider))) if (((Collider)o).enabled) list.Add((Collider)o);
			return list;
		}

		// Trigger colliders that start to overlap another (as spheres) send OnTriggerEnter to both objects.
		internal static void CheckTriggers()
		{
			List<Collider> all = Colliders();
			for (int i = 0; i < all.Count; i++)
				for (int j = i + 1; j < all.Count; j++)
				{
					Collider a = all[i], b = all[j];
					if (a.destroyed || b.destroyed) continue;
					// Unlike Unity, no Rigidbody is needed for a trigger event, every collider
					// counts as a sphere, and only OnTriggerEnter is sent, never OnTriggerStay or
					// OnTriggerExit.
					bool overlap = (a.isTrigger || b.isTrigger) && Vector3.Distance(a.WorldCenter, b.WorldCenter) <= a.WorldRadius + b.WorldRadius;
					if (!overlap) { a.touching.Remove(b); b.touching.Remove(a); continue; }
					if (a.touching.Contains(b)) continue;
					a.touching.Add(b); b.touching.Add(a);
					Trigger(a.gameObject, b);
					if (!b.destroyed && !a.destroyed) Trigger(b.gameObject, a);
				}
		}
		static void Trigger(GameObject go, Collider other)
		{
			foreach (Component c in go.components.ToArray())
				if (c is MonoBehaviour && !go.destroyed) Engine.Send(c, "OnTriggerEnter", other);
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo)
		{
			hitInfo = new RaycastHit();
			float best = Mathf.Infinity;
			bool hit = false;
			foreach (Collider c in Colliders())
			{
				Vector3 oc = ray.origin - c.WorldCenter;
				float r = c.WorldRadius, bq = Vector3.Dot(oc, ray.direction), cq = oc.sqrMagnitude - r * r, disc = bq * bq - cq;
				if (disc < 0f) continue;
				float t = -bq - Mathf.Sqrt(disc);
				// A ray that starts inside a sphere hits its far side here, but Unity's Raycast
				// does not detect colliders that the ray starts inside.
				if (t < 0f) t = -bq + Mathf.Sqrt(disc);
				if (t < 0f || t > best) continue;
				best = t;
				hit = true;
				hitInfo = new RaycastHit { point = ray.GetPoint(t), collider = c };
			}
			return hit;
		}
	}
}
namespace UnityEngine
{
	/// <summary>
	/// Holds its size only; nothing is rendered into it, and depth is ignored.
	/// </summary>
	public class RenderTexture : Texture { public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; } }
}
