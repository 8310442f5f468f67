namespace Drarivan.SmartZoneOCRSdk
{
	using System;
	using System.Collections.Generic;
	using System.Drawing;
	using System.Drawing.Imaging;
	using System.Text;
	using CaseMappings;

	/// <summary>
	/// The SmartZone OCR component: it loads the engine library, keeps one engine for its lifetime
	/// and recognizes the text of field images.
	/// </summary>
	public class SmartZoneOCR : IDisposable
	{
		private IntPtr workspace;
		private IntPtr smartZone;
		// The engine keeps a pointer to this delegate, so it is held for the component's life.
		private WorkerImports.DesignRunProc designRunProc;
		private CharacterSet characterSet = new CharacterSet();
		private Licensing licensing;
		private Reader reader;
		private bool disposed;

		public SmartZoneOCR()
		{
			WorkerImports.LoadWorkerLibrary();
			designRunProc = new WorkerImports.DesignRunProc(OnDesignRun);
			Check(WorkerImports.WorkerInitialize(out workspace, WorkerDLLHelper.WorkerDLLName, 0, designRunProc, IntPtr.Zero));
			Check(WorkerImports.WorkerInitializeSmartZone(workspace, out smartZone));
			licensing = new Licensing(this);
			reader = new Reader(this);
		}

		internal static void Check(int status)
		{
			if (status != WorkerImports.WORKER_SUCCESSFUL)
				throw ErrorFactory.CreateException(status);
		}

		private bool OnDesignRun(IntPtr worker)
		{
			return false;
		}

		internal IntPtr Handle
		{
			get { return smartZone; }
		}

		public Licensing Licensing
		{
			get { return licensing; }
		}

		public Reader Reader
		{
			get { return reader; }
		}

		public bool Debug
		{
			get
			{
				int value;
				Check(WorkerImports.WorkerGetDebug(smartZone, out value));
				return value != 0;
			}
			set { Check(WorkerImports.WorkerSetDebug(smartZone, value ? 1 : 0)); }
		}

		public string DebugLogFile
		{
			set { Check(WorkerImports.WorkerSetDebugLogFile(smartZone, value)); }
		}

		public ErrorLevelInfo ErrorLevel
		{
			set { Check(WorkerImports.WorkerSetErrorLevel(smartZone, (int)value)); }
		}

		/// <summary>
		/// Applies the settings of an XML stream, then takes the engine's character set back.
		/// </summary>
		public void ReadFromStream(string stream)
		{
			Check(WorkerImports.WorkerReadFromStream(smartZone, stream));
			characterSet.LoadFromWorker(smartZone);
		}

		internal CharacterSet CharacterSet
		{
			get { return characterSet; }
		}

		public void Dispose()
		{
			if (disposed)
				return;
			disposed = true;
			WorkerImports.WorkerDestroySmartZone(smartZone);
			WorkerImports.WorkerDestroyWorkspace(workspace);
			if (WorkerImports.WorkerCanDestroy())
				WorkerImports.UnloadWorkerDll();
			GC.SuppressFinalize(this);
		}
	}

	/// <summary>
	/// The licensing settings of a SmartZoneOCR component, passed on to its engine.
	/// </summary>
	public class Licensing
	{
		private SmartZoneOCR owner;

		internal Licensing(SmartZoneOCR owner)
		{
			this.owner = owner;
		}

		public EvaluationMode EvaluationMode
		{
			get
			{
				int mode;
				SmartZoneOCR.Check(WorkerImports.WorkerGetEvalMode(owner.Handle, out mode));
				return (EvaluationMode)mode;
			}
			set { SmartZoneOCR.Check(WorkerImports.WorkerSetEvalMode(owner.Handle, value)); }
		}

		public void SetSolutionName(string solutionName)
		{
			SmartZoneOCR.Check(WorkerImports.WorkerSetSolutionName(owner.Handle, solutionName));
		}

		/// <summary>
		/// The four key parts go to the engine as their 32-bit patterns.
		/// </summary>
		public void SetSolutionKey(long key1, long key2, long key3, long key4)
		{
			SmartZoneOCR.Check(WorkerImports.WorkerSetSolutionKey(owner.Handle, unchecked((uint)key1), unchecked((uint)key2), unchecked((uint)key3), unchecked((uint)key4)));
		}

		public void SetOEMLicenseKey(string licenseKey)
		{
			SmartZoneOCR.Check(WorkerImports.WorkerSetOEMLicenseKey(owner.Handle, licenseKey));
		}
	}

	/// <summary>
	/// Recognizes the text of a field image with the engine's current settings.
	/// </summary>
	public class Reader
	{
		private SmartZoneOCR owner;

		internal Reader(SmartZoneOCR owner)
		{
			this.owner = owner;
		}

		public TextBlockResult AnalyzeField(Bitmap bitmap)
		{
			IntPtr handle = owner.Handle;
			owner.CharacterSet.SendToWorker(handle, false);
			BitmapData data = bitmap.LockBits(new Rectangle(0, 0, bitmap.Width, bitmap.Height), ImageLockMode.ReadOnly, bitmap.PixelFormat);
			try
			{
				Color[] entries = (bitmap.PixelFormat & PixelFormat.Indexed) != 0 ? bitmap.Palette.Entries : new Color[0];
				int[] colors = new int[entries.Length];
				for (int i = 0; i < entries.Length; i++)
					colors[i] = entries[i].ToArgb();
				int orientation;
				// Resolution goes to the engine in dots per metre.
				SmartZoneOCR.Check(WorkerImports.WorkerAnalyzeBitmap(handle, data.Scan0, data.Width, data.Height, data.Stride,
					(ushort)Image.GetPixelFormatSize(bitmap.PixelFormat), (int)(bitmap.HorizontalResolution / 0.0254), (int)(bitmap.VerticalResolution / 0.0254),
					colors, colors.Length, false, out orientation));
			}
			finally
			{
				bitmap.UnlockBits(data);
			}

			int lineCount;
			SmartZoneOCR.Check(WorkerImports.WorkerGetTextBlockNumberTextLines(handle, out lineCount));
			var lines = new TextLineResult[lineCount];
			for (int line = 0; line < lineCount; line++)
			{
				SmartZoneOCR.Check(WorkerImports.WorkerSelectTextLine(handle, line));
				int characterCount;
				SmartZoneOCR.Check(WorkerImports.WorkerGetTextLineNumberCharacters(handle, out characterCount));
				var characters = new CharacterResult[characterCount];
				for (int character = 0; character < characterCount; character++)
				{
					SmartZoneOCR.Check(WorkerImports.WorkerSelectCharacter(handle, character));
					int resultCount;
					SmartZoneOCR.Check(WorkerImports.WorkerGetCharacterNumberResults(handle, out resultCount));
					// The first result is the engine's best choice.
					string text = string.Empty;
					int confidence = 0;
					if (resultCount > 0)
					{
						SmartZoneOCR.Check(WorkerImports.WorkerGetCharacterText(handle, 0, out text));
						SmartZoneOCR.Check(WorkerImports.WorkerGetCharacterConfidence(handle, 0, out confidence));
					}
					characters[character] = new CharacterResult(ReadArea(WorkerImports.WorkerGetCharacterArea.Invoke, handle), text, confidence);
				}
				lines[line] = new TextLineResult(ReadArea(WorkerImports.WorkerGetTextLineArea.Invoke, handle), characters);
			}
			return new TextBlockResult(ReadArea(WorkerImports.WorkerGetTextBlockArea.Invoke, handle), lines);
		}

		private delegate int AreaGetter(IntPtr worker, out int x, out int y, out int width, out int height);

		private static Rectangle ReadArea(AreaGetter getter, IntPtr handle)
		{
			int x, y, width, height;
			SmartZoneOCR.Check(getter(handle, out x, out y, out width, out height));
			return new Rectangle(x, y, width, height);
		}
	}

	/// <summary>
	/// One recognized character: the engine's best choice and its confidence (0 to 100).
	/// </summary>
	public class CharacterResult
	{
		internal CharacterResult(Rectangle area, string text, int confidence)
		{
			Area = area;
			Text = text;
			Confidence = confidence;
		}

		public Rectangle Area { get; private set; }
		public string Text { get; private set; }
		public int Confidence { get; private set; }
	}

	public class TextLineResult
	{
		internal TextLineResult(Rectangle area, CharacterResult[] characters)
		{
			Area = area;
			Characters = characters;
		}

		public Rectangle Area { get; private set; }
		public CharacterResult[] Characters { get; private set; }

		public string Text
		{
			get
			{
				var text = new StringBuilder();
				foreach (CharacterResult character in Characters)
					text.Append(character.Text);
				return text.ToString();
			}
		}
	}

	/// <summary>
	/// The text recognized in a field: its lines, one per line of text.
	/// </summary>
	public class TextBlockResult
	{
		internal TextBlockResult(Rectangle area, TextLineResult[] textLines)
		{
			Area = area;
			TextLines = textLines;
		}

		public Rectangle Area { get; private set; }
		public TextLineResult[] TextLines { get; private set; }

		public string Text
		{
			get { return string.Join(Environment.NewLine, Array.ConvertAll(TextLines, l => l.Text)); }
		}
	}

	/// <summary>
	/// Thrown when the engine refuses an operation for want of a licence.
	/// </summary>
	[Serializable]
	public class InvalidLicenseException : Exception
	{
		public InvalidLicenseException(string message) : base(message)
		{
		}
	}
}
