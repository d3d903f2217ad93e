/*
 * Keeps a stack of spare GameObjects, each carrying an AudioSource, shared through the single
 * Instance. Rent pops from the top or builds a new object, and Return pushes onto the stack,
 * growing the array when it is full. Objects out on loan are not tracked, so Clear destroys only
 * the ones currently stored.
 */
namespace Audio2
{
	using System;
	using UnityEngine;

	// 音频对象管理器
	// 管理所有 AudioSource 对象
	// 对所用 AudioSource 对象进行复用
	internal class AudioObjectPool
	{
		/// <summary>
		/// Slots 0 to freeCount-1 hold stored objects; the slots from freeCount upward are null
		/// spare capacity.
		/// </summary>
		protected GameObject[] objects;
		protected int freeCount;

		public static readonly AudioObjectPool Instance = new AudioObjectPool();

		private AudioObjectPool()
		{
		}

		public int Capacity {
			get {
				if (this.objects == null) {
					return 0;
				}
				return this.objects.Length;
			}
			set {
				this.Resize(value);
			}
		}

		public int FreeCount {
			get {
				return this.freeCount;
			}
		}

		public void Resize(int size)
		{
			if (this.objects != null && this.objects.Length >= size || size < 0) {
				return;
			}
			Array.Resize<GameObject>(ref this.objects, size);
		}
		public void Clear()
		{
			if (this.objects != null) {
				int length = this.objects.Length;
				for (int i = 0; i < length; i++) {
					UnityEngine.Object.Destroy(this.objects[i]);
					this.objects[i] = null;
				}
				this.objects = null;
			}
			this.freeCount = 0;
		}
		/// <summary>
		/// 获取一个游戏对象, 此游戏对象包含一个 AudioSource 组件
		/// 方法返回后, 此游戏对象不会被AudioObjectPool管理
		/// 以后可通过 Return 重新纳入 AudioObjectPool 的管理
		/// </summary>
		public GameObject Rent()
		{
			GameObject result = null;
			// Entries that compare null, such as objects destroyed elsewhere, are dropped while
			// popping, so freeCount can fall by more than one per call.
			while (result == null && this.freeCount > 0) {
				result = this.objects[(this.freeCount = this.freeCount - 1)];
				this.objects[this.freeCount] = null;
			}
			if (result == null) {
				result = new GameObject(db.StringTable.Get(47268));
				result.AddComponent<AudioSource>();
			}
			return result;
		}
		public void Return(GameObject item)
		{
			if (item == null) {
				return;
			}
			if (this.objects == null || this.objects.Length <= this.freeCount) {
				// Growth is freeCount + freeCount/2 + 2, so a full array of 0 slots becomes 2,
				// then 5, then 9.
				this.Resize(this.freeCount + (this.freeCount >> 1) + 2);
			}
			this.objects[this.freeCount++] = item;
		}
	}
}
