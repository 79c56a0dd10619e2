/*
 * Models one axle of a raycast vehicle. It collects up to two wheel components from its actor's
 * children and holds the axle's settings: drive and steer flags, suspension stiffness and
 * dampening, grip factor and a friction curve. The static component type registers Create and
 * Deserialize, so loading builds an axle with default values and then overwrites them from the
 * serialized object. Radius and rest length live on the wheels: getters read the first attachment
 * and setters write every attachment, so FindRaycastWheelComponents must run before either has any
 * effect. Each attachment also stores the impulses set for its wheel.
 */
using System;
using System.Collections.Generic;
using cynovik.serialization;
using cynovik;
using cynovik.math;
using cynovik.componentsold;
using general.math;
using Vectormath.Aos;

namespace sydaro.car
{
    public class RaycastAxleComponent : cynovik.componentsold.Component
    {
        /// <summary>
        /// Suspension, tyre and drive forces, stored as impulses for one step.
        /// </summary>
        public struct WheelImpulseCollection
        {
            private Vector3 m_SuspensionImpulse;
            private Vector3 m_TyreImpulse;
            private Vector3 m_DriveImpulse;

            /// <summary>
            /// Multiplies each force by the step length in seconds. For example, a force of 100
            /// over 0.02 s is stored as 2.
            /// </summary>
            public WheelImpulseCollection(Vector3 suspensionImpulse, Vector3 tyreImpulse, Vector3 driveImpulse, Timestep timestep)
            {
                m_SuspensionImpulse = suspensionImpulse * timestep.GetSeconds();
                m_TyreImpulse = tyreImpulse * timestep.GetSeconds();
                m_DriveImpulse = driveImpulse * timestep.GetSeconds();
            }

            /// <summary>
            /// Zeroes all three impulses; WheelAttachment calls this so that a new attachment
            /// starts with no impulse.
            /// </summary>
            public void Init()
            {
                m_SuspensionImpulse = new Vector3(0.0f);
                m_TyreImpulse = new Vector3(0.0f);
                m_DriveImpulse = new Vector3(0.0f);
            }

            public Vector3 GetSuspensionImpulse() { return m_SuspensionImpulse; }

            public Vector3 GetTyreImpulse() { return m_TyreImpulse; }

            public Vector3 GetDriveImpulse() { return m_DriveImpulse; }
        }

        /// <summary>
        /// Pairs a wheel with its impulse collection. The collection is a struct, so
        /// GetImpulseCollection returns a copy, and changes persist only through
        /// SetImpulseCollection.
        /// </summary>
        public class WheelAttachment
        {
            public WheelAttachment(RaycastWheelComponent wheel)
            {
                m_Wheel = wheel;
                m_ImpulseCollection = new WheelImpulseCollection();
                m_ImpulseCollection.Init();
            }

            public RaycastWheelComponent GetWheel() { return m_Wheel; }

            /// <summary>
            /// Impulses are to be applied only while the wheel reports that it is grounded.
            /// </summary>
            public bool ShouldApplyImpulse()
            {
                return m_Wheel.IsGrounded();
            }

            public WheelImpulseCollection GetImpulseCollection() { return m_ImpulseCollection; }

            public void SetImpulseCollection(WheelImpulseCollection impulseCollection) { m_ImpulseCollection = impulseCollection; }

            /// <summary>
            /// The wheel's collision point is used as the place where the impulses act.
            /// </summary>
            public Vector3 GetImpulsePosition() { return m_Wheel.GetCollisionInfo().GetCollisionPoint(); }

            private RaycastWheelComponent m_Wheel;
            private WheelImpulseCollection m_ImpulseCollection;
        }

        /// <summary>
        /// Returns the shared type object, built once by the static initializer near the end of the
        /// class.
        /// </summary>
        public static ComponentType Type()
        {
            return result;
        }

        public override ComponentType GetType()
        {
            return Type();
        }

        public static Component Create()
        {
            return new RaycastAxleComponent();
        }

        /// <summary>
        /// Casts the generic component, so the component passed in must be a RaycastAxleComponent.
        /// The values read here replace the constructor defaults. The friction curve is rebuilt in
        /// array order from objects with X and Y fields.
        /// </summary>
        public static void Deserialize(Component component, cynovik.serialization.Object object_,  SceneDeserializer sceneDeserializer)
        {
            RaycastAxleComponent component_ = (RaycastAxleComponent)component;

            component_.SetFrontAxle(object_.GetBoolean("FrontAxle"));
            component_.SetDriven(object_.GetBoolean("Driven"));
            component_.SetSteerable(object_.GetBoolean("Steerable"));
            component_.SetGripFactor(object_.GetFloat("GripFactor"));
            float dampening = object_.GetFloat("Dampening");
            float stiffness = object_.GetFloat("Stiffness");
            component_.SetSuspensionDampening(dampening);
            component_.SetSuspensionStiffness(stiffness);

            cynovik.serialization.Array frictionCurve = object_.GetArray("FrictionCurve");
            List<Vector2> frictionCurvePoints = new List<Vector2>();
            for(int i = 0; i < frictionCurve.Size(); ++i)
            {
                frictionCurvePoints.Add(new Vector2(frictionCurve.GetObject(i).GetFloat("X"), frictionCurve.GetObject(i).GetFloat("Y")));
            }
            component_.SetFrictionCurve(frictionCurvePoints);
        }

        /// <summary>
        /// Defaults are: front axle, not driven, not steered, stiffness 55, dampening 4.5 and grip
        /// 1. The default friction curve's control points go from 0 to 90 at slip 2, dip to 60 at
        /// 10, and hold 100 from 12 up to 360.
        /// </summary>
        public RaycastAxleComponent()
        {
            m_Attachments = new List<WheelAttachment>();
            m_Driven = false;
            m_Steerable = false;
            m_SuspensionStiffness = 55.0f;
            m_SuspensionDampening = 4.5f;
            m_FrictionCurve = null;
            m_GripFactor = 1.0f;
            m_IsFrontAxle = true;

            List<Vector2> frictionCurve = new List<Vector2>();
            frictionCurve.Add(new Vector2(0.0f, 0.0f));
            frictionCurve.Add(new Vector2(2.0f, 90.0f));
            frictionCurve.Add(new Vector2(10.0f, 60.0f));
            frictionCurve.Add(new Vector2(12.0f, 100.0f));
            frictionCurve.Add(new Vector2(32.0f, 100.0f));
            frictionCurve.Add(new Vector2(360.0f, 100.0f));
            SetFrictionCurve(frictionCurve);
        }

        /// <summary>
        /// Rebuilds the attachment list from scratch, taking wheels in child order and skipping
        /// children without a wheel. It stops at WheelCount; fewer wheels simply leave fewer
        /// attachments.
        /// </summary>
        public void FindRaycastWheelComponents()
        {
            Actor thisActor = GetActor();
            m_Attachments.Clear();
            List<Actor> childActors = thisActor.GetChildren();
            foreach(Actor child in childActors)
            {
                RaycastWheelComponent wheel = (RaycastWheelComponent)child.GetComponent<RaycastWheelComponent>(RaycastWheelComponent.Type());
                if(wheel != null)
                {
                    m_Attachments.Add(new WheelAttachment(wheel));
                    if(m_Attachments.Count == WheelCount)
                    {
                        // Bail out before attempting to process a non-wheel child
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the live list, so callers see the axle's own attachments and any change they
        /// make to the list.
        /// </summary>
        public List<WheelAttachment> GetWheelAttachments()
        {
            return m_Attachments;
        }

        public bool GetDriven() { return m_Driven; }
        public void SetDriven(bool value) { m_Driven = value; }

        public bool GetSteerable() { return m_Steerable; }
        public void SetSteerable(bool value) { m_Steerable = value; }

        public float GetSuspensionStiffness() { return m_SuspensionStiffness; }
        public float GetSuspensionDampening() { return m_SuspensionDampening; }
        public void SetSuspensionStiffness(float stiffness) { m_SuspensionStiffness = stiffness; }
        public void SetSuspensionDampening(float dampening) { m_SuspensionDampening = dampening; }
        /// <summary>
        /// Reads only the first wheel, which matches the others when they were all set through
        /// SetRadius. With no wheels, it returns 0.
        /// </summary>
        public float GetRadius() 
        {
            if(m_Attachments.Count > 0)
            {
                RaycastWheelComponent wheel = m_Attachments[0].GetWheel();
                return wheel.GetRadius();
            }
            return 0.0f;
        }
        /// <summary>
        /// Writes every attached wheel. With no attachments, nothing is stored, so a later
        /// GetRadius still returns 0.
        /// </summary>
        public void SetRadius(float radius)
        {
            for(int i = 0; i < m_Attachments.Count; ++i)
            {
                RaycastWheelComponent wheel = m_Attachments[i].GetWheel();
                wheel.SetRadius(radius);
            }
        }
        /// <summary>
        /// Follows the same first-wheel rule as GetRadius and returns 0 when there are no wheels.
        /// </summary>
        public float GetRestLength()
        {
            if(m_Attachments.Count > 0)
            {
                RaycastWheelComponent wheel = m_Attachments[0].GetWheel();
                return wheel.GetRestLength();
            }
            return 0.0f;
        }
        public void SetRestLength(float restLength)
        {
            for(int i = 0; i < m_Attachments.Count; ++i)
            {
                RaycastWheelComponent wheel = m_Attachments[i].GetWheel();
                wheel.SetRestLength(restLength);
            }
        }

        /// <summary>
        /// Builds a new spline from the points, replacing the previous curve.
        /// </summary>
        public void SetFrictionCurve(List<Vector2> points)
        {
            m_FrictionCurve = new Spline2D(points);
        }

        /// <summary>
        /// Makes the response odd-symmetric: the curve is read at the slip magnitude, the sign is
        /// restored, and the result is scaled by grip. With grip 0.5, a slip of -2 gives minus half
        /// the curve value at 2.
        /// </summary>
        public float GetSidewaysFrictionForce(float slipAngle) 
        {
            float sign = 1;
            if(slipAngle < 0.0f)
            {
                sign *= -1.0f;
                slipAngle *= -1;
            }
            return sign * m_FrictionCurve.GetYValueAt(slipAngle) * m_GripFactor;
        }

        public Spline2D GetFrictionCurve() { return m_FrictionCurve; }

        public float GetGripFactor() { return m_GripFactor; }
        public void SetGripFactor(float factor) { m_GripFactor = factor;  }

        public void SetFrontAxle(bool isFrontAxle) { m_IsFrontAxle = isFrontAxle; }

        public bool IsFrontAxle() { return m_IsFrontAxle; }

        /// <summary>
        /// Maximum number of wheels gathered per axle; FindRaycastWheelComponents stops once it
        /// finds this many.
        /// </summary>
        public const int WheelCount = 2;

        /// <summary>
        /// Registers the axle type as a subtype of Component, with its create and deserialize
        /// callbacks.
        /// </summary>
        private static cynovik.componentsold.ComponentType result = new cynovik.componentsold.ComponentType("RaycastAxleComponent", cynovik.componentsold.Component.Type(), new cynovik.componentsold.ComponentType.CreateCallback(Create), new cynovik.componentsold.ComponentType.DeserializeCallback(Deserialize));

        private List<WheelAttachment> m_Attachments;
        private bool m_Driven;
        private bool m_Steerable;
        private float m_SuspensionStiffness;
        private float m_SuspensionDampening;
        private float m_GripFactor;
        private bool m_IsFrontAxle;
        private Spline2D m_FrictionCurve;
    }
}
