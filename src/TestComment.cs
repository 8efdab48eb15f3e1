/*
 * Declares a behaviour with public fields of many serializable types, some tagged with
 * FieldComment text. The nested Serializable class holds a name, a speed range, a count and a
 * priority for each entry.
 */
using System.Collections.Generic;
using UnityEngine;

public class TestComment : MonoBehaviour {
		[System.FieldComment(Comment = "Responsible for the smoothness and accuracy of the trajectory of the object.")]
		public float a1;
        [System.FieldComment(Comment = "Responsible for the smoothness and accuracy.")]
		public int a2;
		public bool a3;
		public string a4;
		public GameObject a5;
		public Transform a6;
		public Object a7;
		public Vector2 a8;
		public Vector3 a9;
		public Vector4 a10;
		public Rect a11;
		public AnimationCurve a12;
		public Color a13;
		public ParticleEmitter a14;
		public Texture2D a15;
		public GUISkin a16;
		public AnimationsMinMax a18;
		
		[System.FieldComment(Comment = "Responsible for the smoothness and accuracy of the trajectory of the object.")]
		public List<int> a17 = new List<int>();

		[System.Serializable]
		public class AnimationsMinMax {
			public string name;
			public Vector2 speedMinMax;
			public int count;
			public int priority;
			
			/// <summary>
			/// This field is private and unmarked, so Unity does not serialize it. It holds its
			/// value only at runtime, through CurrentSpeed.
			/// </summary>
			float currentSpeed = 0;
			public float CurrentSpeed {
				get {return currentSpeed;} 
				set {currentSpeed = value;}
			}
		}
}
