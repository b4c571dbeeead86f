// Stand-in for the RootMotion FinalIK plug-in (not rebuilt here): IK components hold their solver settings as plain data; no bones are solved.
using UnityEngine;

namespace RootMotion.FinalIK
{
	public abstract class IK : MonoBehaviour
	{
		public abstract IKSolver GetIKSolver();
	}

	public class IKSolver
	{
		public float IKPositionWeight = 1f;

		public class Bone { public Transform transform; }

		public class Node
		{
			public Transform transform;
			/// <summary>
			/// solverPosition here is always the transform's current position. In FinalIK it holds
			/// the position the solver worked out.
			/// </summary>
			public Vector3 solverPosition { get { return transform.position; } }
		}
	}

	public class IKSolverLookAt : IKSolver
	{
		public Transform target;
		public Bone head = new Bone();
	}

	public class IKSolverAim : IKSolver
	{
		public Transform target;
	}

	public class IKConstraintBend
	{
		public Transform bendGoal;
		public float weight;
	}

	public class IKEffector
	{
		public Vector3 position;
		public float positionWeight;
	}

	public class FBIKChain
	{
		public IKConstraintBend bendConstraint = new IKConstraintBend();
		public IKSolver.Node[] nodes = { new IKSolver.Node(), new IKSolver.Node(), new IKSolver.Node() };
	}

	public class IKSolverFullBodyBiped : IKSolver
	{
		public FBIKChain leftArmChain = new FBIKChain();
		public IKEffector leftHandEffector = new IKEffector();
	}

	public class LookAtIK : IK
	{
		public IKSolverLookAt solver = new IKSolverLookAt();
		public override IKSolver GetIKSolver() { return solver; }
	}

	public class AimIK : IK
	{
		public IKSolverAim solver = new IKSolverAim();
		public override IKSolver GetIKSolver() { return solver; }
	}

	public class FullBodyBipedIK : IK
	{
		public IKSolverFullBodyBiped solver = new IKSolverFullBodyBiped();
		public override IKSolver GetIKSolver() { return solver; }
	}
}
