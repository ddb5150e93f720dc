/*
 * Keeps a first-person camera as position camera[0], forward camera[1], up camera[2] and a right
 * axis mRight, and builds left-handed view and projection matrices from them. update moves the
 * position along forward and mRight, turns the axes by mouse input, rebuilds an orthonormal frame
 * and writes the view matrix entry by entry. setCamera replaces the pose and the projection. The
 * static speed scales all movement and is changed by UserInput.
 */
using System;


using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;

namespace VertexColorTest
{
    //This is the view matrix and camera
    public class Viewport
    {
        Matrix viewMatrix;
        Matrix projectionMatrix;
        Vector3[] camera;
        /// <summary>
        /// The start value (0,0,-1) is at right angles to both the initial forward (2,1,0) and the
        /// initial up (0,1,0).
        /// </summary>
        Vector3 mRight = new Vector3(0.0f, 0.0f, -1.0f);

        public static float speed = 1;

        public Viewport() 
        {
            
           camera = new Vector3[3];

            camera[0] = new Vector3();
            camera[1] = new Vector3();
            camera[2] = new Vector3();

           camera[0].X = 1.0f;
           camera[0].Y = 1.0f;
           camera[0].Z = 0.0f;

           camera[1].X = 2.0f;
           camera[1].Y = 1.0f;
           camera[1].Z = 0.0f;

           camera[2].X = 0.0f;
           camera[2].Y = 1.0f;
           camera[2].Z = 0.0f;

           
           projectionMatrix = Matrix.PerspectiveFovLH(Geometry.DegreeToRadian(90), 1, 0.01F, 1000F);
           viewMatrix = Matrix.LookAtLH(camera[0], camera[1], camera[2]);

        }

        public void update(DIData data, float dt)
        {
            // A zero dt becomes 1, so a frame with no measured time still moves by a full step
            // instead of not at all.
            if (dt == 0)
            {
                dt = 1;
            }

            // Forward uses camera[1] as stored, so its length scales the step. With transZ 0.05,
            // dt 1 and speed 1 the camera moves 0.025 along it, while transX 0.05 moves it 0.4
            // along mRight.
            camera[0] += camera[1] * data.transZ * 0.5f * dt * speed;
            camera[0] += mRight * data.transX * 8f * dt * speed;
            Matrix temp;
            // Pitch turns forward and up about mRight, then yaw turns forward and mRight about
            // world Y. Mouse counts scale by 0.005 radian each, so 100 counts turn 0.5 radian.
            temp = Matrix.RotationAxis(mRight, data.rotY * 0.005f);
            camera[1].TransformCoordinate(temp);
            camera[2].TransformCoordinate(temp);


            temp = Matrix.RotationY(data.rotX * 0.005f);
            camera[1].TransformCoordinate(temp);
            mRight.TransformCoordinate(temp);

            Vector3 tempPos = camera[0];
            Vector3 tempL = camera[1];
            Vector3 tempUp = camera[2];
            Vector3 right = mRight;

            // Only the copies are normalized and crossed, so rounding drift from repeated
            // rotations never skews the matrix while the stored vectors stay as they are.
            tempL.Normalize();
            tempUp = Vector3.Cross(tempL, right);
            tempUp.Normalize();
            right = Vector3.Cross(tempUp, tempL);
            right.Normalize();

            // Each translation term is the position projected onto an axis and negated, which
            // inverts the camera transform. The axes go in the first three columns and the
            // translation in row four, as LookAtLH lays them out.
            float x = -Vector3.Dot(tempPos, right);
            float y = -Vector3.Dot(tempPos, tempUp);
            float z = -Vector3.Dot(tempPos, tempL);

            viewMatrix.M11 = right.X; viewMatrix.M21 = right.Y; viewMatrix.M31 = right.Z; viewMatrix.M41 = x;
            viewMatrix.M12 = tempUp.X; viewMatrix.M22 = tempUp.Y; viewMatrix.M32 = tempUp.Z; viewMatrix.M42 = y;
            viewMatrix.M13 = tempL.X; viewMatrix.M23 = tempL.Y; viewMatrix.M33 = tempL.Z; viewMatrix.M43 = z;
            viewMatrix.M14 = 0.0f; viewMatrix.M24 = 0.0f; viewMatrix.M34 = 0.0f; viewMatrix.M44 = 1.0f;

        }

        public void setCamera(Vector3 pos, Vector3 lookAt)
        {
            camera[0] = pos;
            // update takes camera[1] as a direction and mRight as the axis at right angles to it.
            camera[1] = Vector3.Normalize(lookAt - pos);
            mRight = Vector3.Cross(camera[2], camera[1]);
            mRight.Normalize();
            // The near and far planes change here from 0.01 and 1000 to 1 and 2000.
            projectionMatrix = Matrix.PerspectiveFovLH(Geometry.DegreeToRadian(90), 1, 1F, 2000F);
            viewMatrix = Matrix.LookAtLH(camera[0], lookAt, camera[2]);

        }

        public Vector3 getPosition()
        {
            return camera[0];
        }

        public Matrix getViewMatrix()
        {
            return viewMatrix;
        }

        public Matrix getProjectionMatrix() 
        {
            return projectionMatrix;
        }
    }
}
