using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace DragonForce
{
    class Camera
    {
        // various camera vectors and variables

        public Vector3 position;
        public Vector3 desiredPosition;
        public Vector3 target;
        public Vector3 desiredTarget;
        public Vector3 offsetDistance;
        public float yaw;
        public float pitch;
        public float roll;
        public float speed;
        public float perspective = 1;

        public Matrix cameraRotation;
        public Matrix viewMatrix;
        public Matrix projectionMatrix;

        // camera mode determines what the camera will do, either follow an object, stand still, or do something else

        public CameraMode currentCameraMode = CameraMode.chase;
        public enum CameraMode
        {
            free,
            chase,
            orbit
        }
                
        //constructor for camera class

        public Camera()
        {
            ResetCamera();
        }

        // reset camera/properties to orignal state

        public void ResetCamera()
        {
            position = new Vector3(50, 550, 150);
            desiredPosition = position;
            target = new Vector3();
            desiredTarget = target;
            offsetDistance = new Vector3(0, 6, -6);
            yaw = 0f;
            pitch = 0f;
            roll = 0f;
            speed = 0.01f;
            cameraRotation = Matrix.Identity; 
            viewMatrix = Matrix.Identity;
            // Aspect ratio is fixed at 2, with near and far planes at 0.5 and 1000. perspective
            // scales the 45° field of view but is only read here, so a change needs ResetCamera to
            // take effect.
            projectionMatrix = Matrix.CreatePerspectiveFieldOfView(MathHelper.PiOver4 * perspective, 2f, 0.5f, 1000f);

        }

        // main method for change values in the camera - updated on each drawloop frame

        public void Update(Matrix chasedObjectsWorld)
        {
            // Runs before the view update, so this frame's pitch nudge already reaches the target.
            HandleInput();

            // create a viewMatrix so the camera can "look" relative to the players position

            UpdateViewMatrix(chasedObjectsWorld);
        }

        // reads the controller and nudges the camera pitch
        public void HandleInput()
        {
            // get the current state of the xbox controller into gamePadState
            GamePadState gamePadState = GamePad.GetState(PlayerIndex.One);

            // Added every call and eased back toward 0 in UpdateViewMatrix. Each frame keeps 97.2%
            // of (pitch + 0.05), so the two balance near pitch ≈ 1.74.
            pitch += 0.05f;

        }

        // moves camera

        public void MoveCamera(Vector3 addedVector)
        {
            // addedVector is scaled by speed, 0.01 after a reset, so (100, 0, 0) moves the camera
            // 1 unit.
            position += speed * addedVector;
        }


        // update matrixView 

        private void UpdateViewMatrix(Matrix chasedObjectsWorld)
        {
            // make each vector within our camera matrix equal to the chased objects forward, up and right normal.
            // this makes the camera basically track whatever the object it is "attached" to, what the camera is tracking, is doing.
            // change of values within the tracked object , results in the camera matrix position being equal - thereby tracking the object

            cameraRotation.Forward.Normalize();
            chasedObjectsWorld.Right.Normalize();
            chasedObjectsWorld.Up.Normalize();

            // create rotation around the camera's forward axis from the roll value

            cameraRotation = Matrix.CreateFromAxisAngle(cameraRotation.Forward, roll);

            //This makes the camera trail behind and point toward the ship's target. It finds the position
            // of the ship and moves the camera along 2 axes to place it behind the ship and pointed toward
            // the target. It then interpolates its movement with smoothstep, yeilding smooth following.

            desiredTarget = chasedObjectsWorld.Translation;

            target = desiredTarget;
            // yaw and pitch shift the look-at point by world units along the object's Right and
            // Up, not by angles.
            target += chasedObjectsWorld.Right * yaw;
            target += chasedObjectsWorld.Up * pitch;

            // offsetDistance is in the chased object's local space, so it follows the object's
            // rotation, and any scale in its world matrix multiplies it.
            desiredPosition = Vector3.Transform(offsetDistance, chasedObjectsWorld);

            // An amount of 0.15 closes about 6% of the remaining gap per call (3·0.15² − 2·0.15³ ≈
            // 0.061), so the camera lags rather than being rigidly mounted.
            position = Vector3.SmoothStep(position, desiredPosition, 0.15f);

            // reset yaw and pitch values for keyboard scrolling of camera

            yaw = MathHelper.SmoothStep(yaw, 0, .1f);
            pitch = MathHelper.SmoothStep(pitch, 0, .1f);
            roll = MathHelper.SmoothStep(roll, 0f, .3f);

            //create a viewMatrix so the camera can "look" relative to the players position

            viewMatrix = Matrix.CreateLookAt(position, target, cameraRotation.Up);
        }
    }
}
