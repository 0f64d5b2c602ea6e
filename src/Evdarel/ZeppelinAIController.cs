using UnityEngine;

namespace Evdarel
{
    public class ZeppelinAIController : AIController<ZeppelinAIModel>
    {
        //so it contains 4 booleans to check wether or not the Player is in a group (front, right, back, left)
        public void IsEnemyInRange(Vector3 currentPos, Vector3 forward, Vector3[] enemyPositions)
        {
            //initiate the 4 booleans with false
            bool front = false;
            bool right = false;
            bool back = false;
            bool left = false;
            //loop trough all of the enemies positions?
            for (int i = 0; i < enemyPositions.Length; i++)
            {
                //The angle between the orientation of the planes body and the enemys position 
                //(here we are using the vector between the two and angle between that vector and the vector forward(aka the direction of the planes body)
                //Source: https://docs.unity3d.com/ScriptReference/Vector3.Angle.html
                var angle = Vector3.Angle(forward, enemyPositions[i] - currentPos);
                if (angle < 45f) //if the angle is small enough, we know its in the front
                {
                    front = true;
                }
                else if (angle > 135f)	//same as front only checking for larger angle;
                {
                    back = true;	//back
                }
                else
                {
                    var relative = enemyPositions[i] - currentPos;
                    var cross = Vector3.Cross(forward, relative);
                    var dot = Vector3.Dot(cross, Vector3.up);
                    if (dot > 0)
                    {
                        right = true;
                    }
                    else
                    {
                        left = true;
                    }
                }
            }
            // All four flags are overwritten on every call, so a sector with no foes stops firing
            // on the next attack.
            Model.ShootFront = front;
            Model.ShootRight = right;
            Model.ShootBack = back;
            Model.ShootLeft = left;
        }
    }
}
