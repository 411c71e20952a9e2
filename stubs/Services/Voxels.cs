// Stand-in for the voxel plug-ins (PicaVoxel, VoxelMax): the explosion calls run; nothing is
// drawn.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace PicaVoxel
{
	public enum VoxelState : byte { Hidden }
	public struct Voxel { public byte Value; public Color Color; public VoxelState State; }
	public class Volume : MonoBehaviour
	{
		/// <summary>
		/// The body is empty here, so the volume stays whole, while PicaVoxel's Destruct explodes
		/// it into particles.
		/// </summary>
		public void Destruct(float explosionForce, bool keepOriginal, int particleCount) { }
	}
	public class Batch : IDisposable
	{
		public readonly List<Voxel> Voxels = new List<Voxel>();
		public Batch(Volume sourceVolume) { }
		public void Add(Voxel voxel, int x, int y, int z, Vector3 worldPos) { Voxels.Add(voxel); }
		public void Dispose() { Voxels.Clear(); }
	}
	public class VoxelParticleSystem : MonoBehaviour
	{
		public static VoxelParticleSystem Instance;
		void Awake() { Instance = this; }
		public void SpawnBatch(Batch batch, Func<Vector3, Vector3> velocity, float size) { }
	}
}

namespace VoxelMax
{
	public class VoxelElement { public Color color; public Vector3 position; }
	public class VoxelContainer : MonoBehaviour
	{
		public Dictionary<Vector3, VoxelElement> voxels = new Dictionary<Vector3, VoxelElement>();
	}
}
