/*
 * Two joint kinds, Revolute and Prismatic, valued 0 and 1 in order.
 */
using UnityEngine;

public enum RobotClawJointType
{
    Revolute,
    Prismatic
}
