/*
 * Builds a two-bone skinned quad at runtime and animates it. Start adds an Animation and a
 * SkinnedMeshRenderer, creates a 2-wide, 5-tall mesh, and binds its bottom two vertices to one
 * bone and its top two to another. It then plays a looping clip that moves the lower bone along z.
 * The order of smr.bones must match both the bone indices in the weights and the order of
 * bindposes.
 */
using UnityEngine;

public class BindPoses : MonoBehaviour
{
	void Start()
	{
		this.gameObject.AddComponent<Animation>();
		this.gameObject.AddComponent<SkinnedMeshRenderer>();

		SkinnedMeshRenderer smr = GetComponent<SkinnedMeshRenderer>();
		Animation anim = GetComponent<Animation>();

		// Create the Mesh
		Mesh m = new Mesh();
		m.vertices = new Vector3[] {
			new Vector3(-1, 0, 0),
			new Vector3(1, 0, 0),
			new Vector3(-1, 5, 0),
			new Vector3(1, 5, 0)
		};
		m.uv = new Vector2[] {
			new Vector2(0, 0),
			new Vector2(1, 0),
			new Vector2(0, 1),
			new Vector2(1, 1)
		};
		m.triangles = new int[] { 0, 1, 2, 1, 3, 2 };
		m.RecalculateNormals();

		smr.material = new Material(Shader.Find("Diffuse"));

		// Add bone weights
		BoneWeight[] weights = new BoneWeight[4];
		// Vertices 0 and 1 (y = 0) follow bone 0 fully, and vertices 2 and 3 (y = 5) follow bone
		// 1, so animating the lower bone moves only the bottom edge.
		weights[0].boneIndex0 = 0; weights[0].weight0 = 1;
		weights[1].boneIndex0 = 0; weights[1].weight0 = 1;
		weights[2].boneIndex0 = 1; weights[2].weight0 = 1;
		weights[3].boneIndex0 = 1; weights[3].weight0 = 1;
		m.boneWeights = weights;

		// Add bind poses and bones
		Transform[] bones = new Transform[2];
		Matrix4x4[] bindPoses = new Matrix4x4[2];

		bones[0] = new GameObject("Lower").transform;
		bones[0].parent = transform;
		bones[0].localRotation = Quaternion.identity;
		bones[0].localPosition = Vector3.zero;

		// The bind pose maps mesh space into the bone's space at bind time. For bone 1 at local
		// (0,5,0), the vertex (-1,5,0) lands at (-1,0,0) in that bone's space.
		bindPoses[0] = bones[0].worldToLocalMatrix * transform.localToWorldMatrix;

		bones[1] = new GameObject("Upper").transform;
		bones[1].parent = transform;
		bones[1].localRotation = Quaternion.identity;
		bones[1].localPosition = new Vector3(0, 5, 0);

		bindPoses[1] = bones[1].worldToLocalMatrix * transform.localToWorldMatrix;

		m.bindposes = bindPoses;

		// Add to smr
		smr.bones = bones;
		smr.sharedMesh = m;

		// Create animation
		AnimationCurve curveMove = new AnimationCurve();
		curveMove.keys = new Keyframe[] {
			new Keyframe(0, 0, 0, 0),
			new Keyframe(1, 3, 0, 0),
			new Keyframe(2, 0, 0, 0)
		};

		AnimationClip clip = new AnimationClip();
		// A clip built at runtime must be legacy to take a curve and to play through the
		// Animation component.
		clip.legacy = true;
		// The path "Lower" is resolved relative to this object and matches the child name given
		// above. Over two seconds, z goes 0 → 3 → 0, then loops.
		clip.SetCurve("Lower", typeof(Transform), "m_LocalPosition.z", curveMove);
		clip.wrapMode = WrapMode.Loop;

		// Play!
		anim.AddClip(clip, "Idle");
		anim.Play("Idle");
	}
}
