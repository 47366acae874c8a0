/*
 * Makes a named method on an object run before each of its property setters. This works through
 * .NET Remoting interception. AopAttribute.CreateInstance gets the underlying, not yet constructed
 * object from the base attribute, wraps it in an AopProxy and returns the proxy's transparent
 * proxy. Invoke first handles the construction call by running the constructor behind the target.
 * After that it forwards every method call to the target, and a one-argument set_ call first
 * triggers the hook with the property name and the new value.
 */
using System;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Runtime.Remoting.Activation;
using System.Runtime.Remoting.Services;
using System.Runtime.Remoting;

namespace Belbeto.Framework
{
    internal class AopProxy : RealProxy
    {
        private MethodInfo _method;

        private MarshalByRefObject _target = null;

        public AopProxy(Type serverType, MarshalByRefObject target, string methodName)
            : base(serverType)
        {
            this._target = target;
            // The hook is looked up once per proxy, among public and non-public instance methods.
            // Invoke passes it two arguments (property name, value). If no method has that name,
            // _method stays null.
            _method = serverType.GetMethod(methodName, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
        }

        public override IMessage Invoke(IMessage msg)
        {
            if (msg is IConstructionCallMessage)
            {
                IConstructionCallMessage construction = msg as IConstructionCallMessage;

                RealProxy proxy = RemotingServices.GetRealProxy(_target);
                proxy.InitializeServerObject(construction);
                // The returned construction message carries the transparent proxy rather than the
                // target. That makes the caller's new expression yield the proxy, so later calls
                // keep passing through Invoke.
                return EnterpriseServicesHelper.CreateConstructionReturnMessage(construction, (MarshalByRefObject)GetTransparentProxy());
            }
            else if (msg is IMethodCallMessage)
            {
                IMethodCallMessage callMessage = msg as IMethodCallMessage;
                object[] args = callMessage.Args;

                // The hook runs before ExecuteMessage, so the property still holds its old value
                // while the hook runs. For example, setting Price to 5 calls the hook with
                // ("Price", 5). Indexer setters have more than one argument and skip the hook.
                if (callMessage.MethodName.StartsWith("set_") && args.Length == 1)
                    _method.Invoke(_target,new object[] { callMessage.MethodName.Substring(4), args[0] });

                return RemotingServices.ExecuteMessage(_target, callMessage);
            }
            else return msg;
        }
    }

    public class AopAttribute : ProxyAttribute
    {
        public AopAttribute(string methodName)
        {
            this.MethodName = methodName;
        }

        private string MethodName { get; set; }

        public override MarshalByRefObject CreateInstance(Type serverType)
        {
            MarshalByRefObject target = base.CreateInstance(serverType);
            AopProxy proxy = new AopProxy(serverType, target, this.MethodName);
            return proxy.GetTransparentProxy() as MarshalByRefObject;
        }
    }
}
