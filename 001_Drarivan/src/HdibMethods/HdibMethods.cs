using System;
using System.Runtime.InteropServices;

namespace Drarivan.HdibMethods
{
	/// <summary>
	/// Moves native bitmap handles between imaging objects by finding their FromHdib and ToHdib
	/// methods through reflection, so no compile-time reference to those types is needed.
	/// </summary>
	internal class HdibMethods
	{
		[DllImport("kernel32.dll")]
		static extern System.IntPtr GlobalFree(System.IntPtr hMem);

		/// <summary>
		/// Frees the native memory associated with the target object,
		/// then transfers a duplicate of the native data pointed to by the source object into
		/// the target object.
		/// </summary>
		/// <param name="source">The source object</param>
		/// <param name="target">the target object</param>
		public static void CopyTo(object source, object target)
		{
			Type toType = target.GetType();
			Type fromType = source.GetType();

			string toClassName = toType.ToString();
			string fromClassName = fromType.ToString();

			// Only types whose full name starts with one of these two namespace prefixes are
			// accepted; anything else is rejected before any reflection is done.
			if (!toClassName.StartsWith("Drarivan.") && !toClassName.StartsWith("ImageGear."))
			{
				throw new ArgumentException("The destination object is not a supported type.");
			}
			if (!fromClassName.StartsWith("Drarivan.") && !fromClassName.StartsWith("ImageGear."))
			{
				throw new ArgumentException("The source object is not a supported type.");
			}

			// The FromHdib method is looked up on the target and the ToHdib method on the source.
			// Either lookup can come back with a null Method, and that is reported as an
			// unsupported type.
			HdibMethodInfo fromHdibInfo = HdibMethodInfo.FindFromHdibMethod(target);

			if (fromHdibInfo.Method == null)
			{
				throw new ArgumentException("The destination object is not a supported type.");
			}

			HdibMethodInfo toHdibInfo = HdibMethodInfo.FindToHdibMethod(source);

			if (toHdibInfo.Method == null)
			{
				throw new ArgumentException("The source object is not a supported type.");
			}

			// The source is asked for a duplicate, so it keeps its own handle. The target is then
			// given the duplicate with the transfer value, so it takes ownership of that copy.
			object[] toHdibParams = { toHdibInfo.ReturnDuplicateEnumValue };

			// Calls the appropriate Drarivan ToHdib... method,
			// Passes the HDIB to the appropriate Drarivan FromHdib...

			object[] fromHdibParams = { toHdibInfo.Method.Invoke(source, toHdibParams), 
										  fromHdibInfo.TransferInternalEnumValue };

			InvokeFreeingOnFailure(fromHdibInfo.Method, target, fromHdibParams);
		}

		/// <summary>
		/// Transfers the native data pointed to by the source object into
		/// the target object. Ownership of the pointed-to native data spointed to by
		/// the source object is transferred to the target object. After the
		/// TransferTo returns, the source object's native data pointer
		/// is set to zero. Therefore, the source image object may be disposed
		/// without freeing the native memory.
		/// </summary>
		/// <param name="source">The source object to transfer native data from</param>
		/// <param name="target">The target object to transfer native data to</param>
		public static void TransferTo(object source, object target)
		{
			Type toType = target.GetType();
			Type fromType = source.GetType();

			string toClassName = toType.ToString();
			string fromClassName = fromType.ToString();

			if (!toClassName.StartsWith("Drarivan.") && !toClassName.StartsWith("ImageGear."))
			{
				throw new ArgumentException("The destination object is not a supported type.");
			}
			if (!fromClassName.StartsWith("Drarivan.") && !fromClassName.StartsWith("ImageGear."))
			{
				throw new ArgumentException("The source object is not a supported type.");
			}

			HdibMethodInfo fromHdibInfo = HdibMethodInfo.FindFromHdibMethod(target);

			if (fromHdibInfo.Method == null)
			{
				throw new ArgumentException("The destination object is not a supported type.");
			}

			HdibMethodInfo toHdibInfo = HdibMethodInfo.FindToHdibMethod(source);

			if (toHdibInfo.Method == null)
			{
				throw new ArgumentException("The source object is not a supported type.");
			}

			// Unlike CopyTo, the source is asked to hand over its own handle, so after this call
			// the target owns the native memory.
			object[] toHdibParams = { toHdibInfo.TransferInternalEnumValue };

			// Calls the appropriate Drarivan ToHdib... method,
			// Passes the HDIB to the appropriate Drarivan FromHdib...

			object[] fromHdibParams = { toHdibInfo.Method.Invoke(source, toHdibParams), 
										  fromHdibInfo.TransferInternalEnumValue };

			InvokeFreeingOnFailure(fromHdibInfo.Method, target, fromHdibParams);
		}

		/// <summary>
		/// Hands the HDIB in parameters[0] to the target's FromHdib method; if the target does not
		/// take it, the HDIB is freed here so that it is not left behind.
		/// </summary>
		private static void InvokeFreeingOnFailure(System.Reflection.MethodInfo method, object target, object[] parameters)
		{
			try
			{
				method.Invoke(target, parameters);
			}
			catch
			{
				GlobalFree((IntPtr)parameters[0]);
				throw;
			}
		}

		/// <summary>
		/// Local class used to call to and from HDIB methods.
		/// </summary>
		internal class HdibMethodInfo
		{
			public System.Reflection.MethodInfo Method;
			public object CreateCopyEnumValue;
			public object ReturnDuplicateEnumValue;
			public object TransferInternalEnumValue;

			/// <summary>
			/// Compares two enum types by their values in declaration order, and also by their
			/// names when checkNames is true. This is how a method's enum parameter is matched
			/// against the expected layout. The casts to int assume both enums have an int
			/// underlying type.
			/// </summary>
			private static bool EnumsEqual(Type enum1, Type enum2, bool checkNames)
			{
				if (checkNames)
				{
					string[] names1 = Enum.GetNames(enum1);
					string[] names2 = Enum.GetNames(enum2);

					if (names1.Length != names2.Length)
					{
						return false;
					}

					for (int i = 0; i < names1.Length;i++)
					{
						if (!(names1[i].Equals(names2[i])))
						{
							return false;
						}
					}
				}

				Array values1 = Enum.GetValues(enum1);
				Array values2 = Enum.GetValues(enum2);
				
				if (values1.Length != values2.Length)
				{
					return false;
				}
				for (int i = 0; i < values1.Length; i++)
				{
					if ((int)values1.GetValue(i) != (int)values2.GetValue(i))
					{
						return false;
					}
				}

				return true;
			}

			public static HdibMethodInfo FindFromHdibMethod(object o)
			{
				HdibMethodInfo info = new HdibMethodInfo();

				Type type = o.GetType();
				
				// Public methods are searched first. A public FromHdib with a matching enum wins
				// at once, and non-public methods are only checked if none is found.
				foreach (System.Reflection.BindingFlags bindingFlags in new System.Reflection.BindingFlags[] { System.Reflection.BindingFlags.Public, 
																												   System.Reflection.BindingFlags.NonPublic })
				{
					
					foreach(System.Reflection.MethodInfo method in type.GetMethods(System.Reflection.BindingFlags.Instance |
						bindingFlags))
					{
						// Non-public methods are matched by signature alone, whatever their name,
						// and public ones by name.
						if ((!method.IsPublic) || (method.Name.Equals("FromHdib")))
						{
							System.Reflection.ParameterInfo[] parms = method.GetParameters();

							if ((parms.Length == 2) && 
								(parms[0].ParameterType == typeof(System.IntPtr)) &&
								(parms[1].ParameterType.BaseType == typeof(System.Enum)))
							{
								if (method.IsPublic)
								{
									// For public methods the names must match too; for non-public
									// methods only the values are compared.
									if (!EnumsEqual(typeof(ExpectedPublicFromHdibMethods), parms[1].ParameterType, method.IsPublic))
									{
										continue;
									}
								}
								else
								{
									if (!EnumsEqual(typeof(ExpectedPrivateFromHdibMethods), parms[1].ParameterType, method.IsPublic))
									{
										continue;
									}
								}
								if (method.IsPublic)
								{
									info.Method = method;
									info.CreateCopyEnumValue = Enum.ToObject(parms[1].ParameterType, ExpectedPublicFromHdibMethods.CreateCopy);
									info.TransferInternalEnumValue = Enum.ToObject(parms[1].ParameterType, ExpectedPublicFromHdibMethods.TransferInternal);
									return info;
								}
								else
								{
									// Exactly one non-public match is needed. A second match makes
									// the choice ambiguous, so Method is cleared and the caller
									// reports the type as unsupported.
									if (info.Method == null)
									{
										info.Method = method;
										info.CreateCopyEnumValue = Enum.ToObject(parms[1].ParameterType, ExpectedPrivateFromHdibMethods.CreateCopy);
										info.TransferInternalEnumValue = Enum.ToObject(parms[1].ParameterType, ExpectedPrivateFromHdibMethods.TransferInternal);
									}
									else
									{
										info.Method = null;
										return info;
									}
								}
							}
						}
					}
				}
				
				return info;
			}

			public static HdibMethodInfo FindToHdibMethod(object o)
			{
				HdibMethodInfo info = new HdibMethodInfo();

				Type type = o.GetType();
				
				foreach (System.Reflection.BindingFlags bindingFlags in new System.Reflection.BindingFlags[] { System.Reflection.BindingFlags.Public, 
																												   System.Reflection.BindingFlags.NonPublic })
				{
					
					foreach(System.Reflection.MethodInfo method in type.GetMethods(System.Reflection.BindingFlags.Instance |
						bindingFlags))
					{
						// Same search as FindFromHdibMethod, but it looks for a single enum
						// parameter that returns the handle.
						if ((!method.IsPublic) || (method.Name.Equals("ToHdib")))
						{
							System.Reflection.ParameterInfo[] parms = method.GetParameters();

							if ((parms.Length == 1) && 
								(parms[0].ParameterType.BaseType == typeof(System.Enum)))
							{
								if (method.IsPublic)
								{
									if (!EnumsEqual(typeof(ExpectedPublicToHdibMethods), parms[0].ParameterType, method.IsPublic))
									{
										continue;
									}
								}
								else
								{
									if (!EnumsEqual(typeof(ExpectedPrivateToHdibMethods), parms[0].ParameterType, method.IsPublic))
									{
										continue;
									}
								}
								if (method.IsPublic)
								{
									info.Method = method;
									info.ReturnDuplicateEnumValue = Enum.ToObject(parms[0].ParameterType, ExpectedPublicToHdibMethods.ReturnDuplicate);
									info.TransferInternalEnumValue = Enum.ToObject(parms[0].ParameterType, ExpectedPublicToHdibMethods.TransferInternal);
									return info;
								}
								else
								{
									if (info.Method == null)
									{
										info.Method = method;
										info.ReturnDuplicateEnumValue = Enum.ToObject(parms[0].ParameterType, ExpectedPrivateToHdibMethods.ReturnDuplicate);
										info.TransferInternalEnumValue = Enum.ToObject(parms[0].ParameterType, ExpectedPrivateToHdibMethods.TransferInternal);
									}
									else
									{
										info.Method = null;
										return info;
									}
								}
							}
						}
					}
				}
				
				return info;
			}
		}

		/// <summary>
		/// The values of these four enums must match the enum parameters of the reflected methods,
		/// because EnumsEqual compares by value, and for non-public methods the values are the only
		/// thing compared.
		/// </summary>
		internal enum ExpectedPublicFromHdibMethods
		{
			CreateCopy = 0,
			TransferInternal = 1
		}

		internal enum ExpectedPrivateFromHdibMethods
		{
			CreateCopy = 3943,
			TransferInternal = 3947
		}

		internal enum ExpectedPublicToHdibMethods
		{
			ReturnDuplicate = 0,
			TransferInternal = 1
		}

		internal enum ExpectedPrivateToHdibMethods
		{
			ReturnDuplicate = 3929,
			TransferInternal = 3931
		}

		public delegate TResult ApplyFunc<T, TResult>(T arg);

		/// <summary>
		/// Invokes the target object's to HDIB.
		/// </summary>
		public static TResult ApplyTo<TResult>(ApplyFunc<IntPtr, TResult> op, object target)
		{
			Type toType = target.GetType();
			string toClassName = toType.ToString();

			if (!toClassName.StartsWith("Drarivan.") && !toClassName.StartsWith("ImageGear."))
			{
				throw new ArgumentException("The image object is not a supported type.");
			}

			HdibMethodInfo toHdibInfo = HdibMethodInfo.FindToHdibMethod(target);

			if (toHdibInfo.Method == null)
			{
				throw new ArgumentException("The image object is not a supported type.");
			}

			object[] toHdibParams = { toHdibInfo.ReturnDuplicateEnumValue };

			// Calls the appropriate Drarivan ToHdib... method,
			IntPtr global = (IntPtr)toHdibInfo.Method.Invoke(target, toHdibParams);
            object ret = null;
            try
            {
                ret = op(global);
            }
			finally
            {
				// The duplicate is freed even if op throws. A zero handle is skipped because there
				// is nothing to release.
				if (global != IntPtr.Zero)
				{
					GlobalFree(global);
				}
			}
            // If op returns a value type, it was boxed into ret and is unboxed here; ret stays
            // null only if op threw, in which case this line is never reached.
            return (TResult)ret;           
		}

	}
}
