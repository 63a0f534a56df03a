/*
 * Callback signature that receives only the object raising the state notification.
 */
namespace PLCnextBase.Internals
{
	public delegate void StateHandler(object sender);
}
