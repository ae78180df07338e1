// Stand-in for the networking SDK's view (a game's server is not rebuilt; one local client): RPCs by
// name to [PunRPC] methods on the components of its object, run here when the target includes the
// local client, else kept in PhotonSim.sentMessages; the master writes the observed components.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using UnityEngine;

public class PhotonView : MonoBehaviour
{
    public List<Component> ObservedComponents = new List<Component>();
    private List<object> lastWritten;

    public void RPC(string methodName, PhotonTargets target, params object[] parameters)
    {
        object[] args = parameters ?? new object[0];
        bool runsHere = target != PhotonTargets.MasterClient || PhotonNetwork.isMasterClient;
        if (!runsHere || target != PhotonTargets.MasterClient)
        {
            PhotonSim.Record(target.ToString(), methodName, args);
        }
        if (runsHere)
        {
            PhotonNetwork.RunLocal(this, methodName, args, PhotonNetwork.player);
        }
    }

    public void RPC(string methodName, PhotonPlayer targetPlayer, params object[] parameters)
    {
        object[] args = parameters ?? new object[0];
        if (targetPlayer == PhotonNetwork.player)
        {
            PhotonNetwork.RunLocal(this, methodName, args, PhotonNetwork.player);
        }
        else
        {
            PhotonSim.Record(targetPlayer == null ? "(nobody)" : targetPlayer.name, methodName, args);
        }
    }

    // Calls the first [PunRPC] method of that name and argument count on each component of the object,
    // adding a PhotonMessageInfo when the method's last parameter takes one.
    internal static bool Execute(PhotonView view, string method, object[] args, PhotonPlayer sender)
    {
        bool found = false;
        foreach (MonoBehaviour behaviour in view.GetComponents<MonoBehaviour>())
        {
            MethodInfo target = null;
            for (Type type = behaviour.GetType(); target == null && type != null && type != typeof(MonoBehaviour); type = type.BaseType)
            {
                foreach (MethodInfo m in type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    ParameterInfo[] ps = m.GetParameters();
                    int count = ps.Length > 0 && ps[ps.Length - 1].ParameterType == typeof(PhotonMessageInfo) ? ps.Length - 1 : ps.Length;
                    if (m.Name == method && count == args.Length && m.IsDefined(typeof(PunRPC), false))
                    {
                        target = m;
                        break;
                    }
                }
            }
            if (target == null)
            {
                continue;
            }
            found = true;
            ParameterInfo[] parameters = target.GetParameters();
            object[] call = new object[parameters.Length];
            for (int i = 0; i < args.Length; i++)
            {
                // Coerce converts a mismatched argument, for example a long into an int parameter;
                // PUN does not convert and calls the method only when each argument's type already
                // fits.
                call[i] = Coerce(args[i], parameters[i].ParameterType);
            }
            if (parameters.Length > args.Length)
            {
                call[args.Length] = new PhotonMessageInfo(sender);
            }
            try
            {
                target.Invoke(behaviour, call);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
        }
        if (!found)
        {
            Debug.LogWarning("No [PunRPC] method " + method + " with " + args.Length + " arguments on " + view.name);
        }
        return found;
    }

    static object Coerce(object value, Type type)
    {
        if (value == null || type.IsInstanceOfType(value))
        {
            return value;
        }
        if (type.IsEnum)
        {
            return Enum.ToObject(type, value);
        }
        return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
    }

    // The master writes its observed components; another client reads the last values written, once.
    internal void Serialize(bool isOwner, PhotonPlayer owner)
    {
        // Only the master client writes in this stub; in PUN each view's owner writes, which for
        // objects a player instantiated is that player, not the master.
        if (ObservedComponents == null || !gameObject.activeInHierarchy || (!isOwner && lastWritten == null))
        {
            return;
        }
        if (isOwner)
        {
            lastWritten = new List<object>();
        }
        PhotonStream stream = new PhotonStream(isOwner, lastWritten);
        PhotonMessageInfo info = new PhotonMessageInfo(owner);
        foreach (Component component in ObservedComponents)
        {
            IPunObservable observable = component as IPunObservable;
            if (component != null && observable != null)
            {
                observable.OnPhotonSerializeView(stream, info);
            }
        }
        if (!isOwner)
        {
            lastWritten = null;
        }
    }
}
