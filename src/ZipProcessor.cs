using UnityEngine;
using System.Collections;
using System.IO;
using System.IO.Compression;
using System.Threading;

/// <summary>
/// Unpacks a zip on a background thread. The answer (UnzipSuccess or UnzipFailed) reaches the zipper
/// on the main loop, from a coroutine run by the owner, which is a MonoBehaviour.
/// </summary>
public class ZipProcessor
{
	class Job
	{
		public volatile bool done;
		public volatile bool success;
		public volatile bool cancel;
	}

	static int unzipCount;

	Job job;

	/// <summary>
	/// True while any unzip thread runs, even one whose owner was disabled.
	/// </summary>
	public static bool IsUnzipping
	{
		get { return unzipCount > 0; }
	}

	public void Unzip(IZipperForMono owner, IZipper zipper)
	{
		Job current = new Job();
		job = current;
		string zipPath = zipper.GetZipPath();
		string targetPath = zipper.GetTargetPath();

		Interlocked.Increment(ref unzipCount);
		Thread thread = new Thread(() => {
			try
			{
				Extract(zipPath, targetPath, current);
				current.success = !current.cancel;
			}
			catch(System.Exception e)
			{
				Debug.LogError("Unzip : " + zipPath + " : " + e.Message);
			}
			Interlocked.Decrement(ref unzipCount);
			current.done = true;
		});
		thread.IsBackground = true;
		thread.Start();

		((MonoBehaviour)owner).StartCoroutine(WaitUnzip(zipper, current));
	}

	/// <summary>
	/// Stops after the entry being written; the zipper then gets UnzipFailed, which cleans up.
	/// </summary>
	public void UnzipCancel()
	{
		if(job != null)
		{
			job.cancel = true;
		}
	}

	static void Extract(string zipPath, string targetPath, Job current)
	{
		string root = Path.GetFullPath(targetPath);
		using(ZipArchive archive = ZipFile.OpenRead(zipPath))
		{
			foreach(ZipArchiveEntry entry in archive.Entries)
			{
				if(current.cancel)
				{
					return;
				}
				string path = Path.GetFullPath(Path.Combine(root, entry.FullName));
				if(entry.Name == string.Empty)
				{
					Directory.CreateDirectory(path);
					continue;
				}
				Directory.CreateDirectory(Path.GetDirectoryName(path));
				entry.ExtractToFile(path, true);
			}
		}
	}

	static IEnumerator WaitUnzip(IZipper zipper, Job current)
	{
		while(!current.done)
		{
			yield return null;
		}

		if(current.success)
		{
			zipper.UnzipSuccess();
		}
		else
		{
			zipper.UnzipFailed();
		}
	}
}
