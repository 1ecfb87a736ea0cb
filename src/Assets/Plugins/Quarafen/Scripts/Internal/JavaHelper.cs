using System.IO;
using UnityEngine;
using Quarafen.Internal;

namespace Quarafen.Internal
{
public class JavaHelper
{
	public static void SetMediaSource(AndroidJavaObject context, AndroidJavaObject mediaPlayer, string mediaPath)
	{
		// Wrapped as a Java String so it can be passed to the Java Uri and MediaPlayer methods.
		// This object is replaced only if the content lookup succeeds.
		AndroidJavaObject filePath = new AndroidJavaObject("java.lang.String", mediaPath);

		//Handle Content Uri
		if (mediaPath.StartsWith("content://"))
		{
			try
			{
				AndroidJavaClass uriClass = new AndroidJavaClass("android.net.Uri");
				AndroidJavaObject contentUri = uriClass.CallStatic<AndroidJavaObject>("parse", filePath);
                filePath = getMediaPathFromContentUri(context, contentUri);
			}
			catch (System.Exception e)
			{
				QuarafenLogger.LogError(string.Format("[JavaHelper] Error Setting Uri from Content Path :{0}",e.Message));
			}
		}

		// This catch also covers the post-HONEYCOMB path and the fallback call at the next inner
		// catch. A failure there ends up at the file-descriptor attempt.
		try
		{
			AndroidJavaClass buildVersion = new AndroidJavaClass("android.os.Build$VERSION");
			AndroidJavaClass versionCodesClass = new AndroidJavaClass("android.os.Build$VERSION_CODES");

			int sdk = buildVersion.GetStatic<int>("SDK_INT");
			int honeycomb = versionCodesClass.GetStatic<int>("HONEYCOMB");

			if (sdk < honeycomb)
			{
				try
				{
					setMediaPlayerDataSourcePreHoneyComb(mediaPlayer, filePath);
				}
				catch (System.Exception e)
				{
					QuarafenLogger.LogError(string.Format("Error setting media source:{0}",e.Message));
					// A path-string failure on old devices gets one more try with the Uri form.
					setMediaPlayerDataSourcePostHoneyComb(context, mediaPlayer, filePath);
				}
			}
			else
			{
				setMediaPlayerDataSourcePostHoneyComb(context, mediaPlayer, filePath);
			}
		}
		catch (System.Exception e)
		{
			QuarafenLogger.LogError("[JavaHelper] Error 2: " + e);
			// Last resort. If this also throws, the error is logged and the player is left without
			// a new source.
			try
			{
				setMediaPlayerDataSourceUsingFileDescriptor(mediaPlayer, filePath);
			}
			catch (System.Exception e2)
			{				
				QuarafenLogger.LogError("[JavaHelper] Error 3: " + e2);
			}
		}
	}

	private static void setMediaPlayerDataSourcePreHoneyComb(AndroidJavaObject mediaPlayer, AndroidJavaObject filePath)
	{
		// reset returns the player to its idle state. setDataSource is only accepted from that
		// state.
		mediaPlayer.Call("reset");
		mediaPlayer.Call("setDataSource", filePath);
	}

	private static void setMediaPlayerDataSourcePostHoneyComb(AndroidJavaObject context, AndroidJavaObject mediaPlayer, AndroidJavaObject filePath)
	{
		AndroidJavaClass uriClass = new AndroidJavaClass("android.net.Uri");
		// Percent-encodes the path before parsing, so characters such as spaces or '#' aren't read
		// as Uri syntax.
		AndroidJavaObject encodedPath = uriClass.CallStatic<AndroidJavaObject>("encode", filePath);
		AndroidJavaObject encodedUri = uriClass.CallStatic<AndroidJavaObject>("parse", encodedPath);

		mediaPlayer.Call("reset");
		mediaPlayer.Call("setDataSource", context, encodedUri);
	}

	private static void setMediaPlayerDataSourceUsingFileDescriptor(AndroidJavaObject mediaPlayer, AndroidJavaObject filePath)
	{
		AndroidJavaObject inputFile = new AndroidJavaObject("java.io.File", filePath);
		AndroidJavaObject fileInputStream = new AndroidJavaObject("java.io.FileInputStream", inputFile);
		try
		{
			// The stream is closed in finally whether or not setDataSource succeeds.
			AndroidJavaObject fd = fileInputStream.Call<AndroidJavaObject>("getFD");

							
			mediaPlayer.Call("reset");
			mediaPlayer.Call("setDataSource", fd);
		}
		finally
		{
			fileInputStream.Call("close");
		}
	}

    //http://stackoverflow.com/questions/17325438/android-app-video-file-throws-error-failed-to-load-a-mp4-file-in-unity
    private static AndroidJavaObject getMediaPathFromContentUri(AndroidJavaObject context, AndroidJavaObject contentUri)
    {
        AndroidJavaClass arrayClass = new AndroidJavaClass("java.lang.reflect.Array");
        AndroidJavaClass stringClass = new AndroidJavaClass("java.lang.String");

        // The query needs a Java String[] projection, so a one-element array is made through
        // java.lang.reflect.Array and filled with the DATA column name.
        AndroidJavaObject projection = arrayClass.CallStatic<AndroidJavaObject>("newInstance", stringClass, 1);

        AndroidJavaClass mediaStoreClass = new AndroidJavaClass("android.provider.MediaStore$Video$Media");
        AndroidJavaObject columnName = mediaStoreClass.GetStatic<AndroidJavaObject>("DATA");

        arrayClass.CallStatic("set", projection, 0, columnName);

        AndroidJavaObject contentResolver = context.Call<AndroidJavaObject>("getContentResolver");

        // No selection, arguments or sort order are given. If the query returns null, the call
        // below throws and the caller keeps the original path.
        AndroidJavaObject cursor = contentResolver.Call<AndroidJavaObject>("query", contentUri, projection, null, null, null);
        AndroidJavaObject filePath;
        try
        {
            // An empty result makes the getString call below throw. The cursor is still closed in
            // finally.
            cursor.Call("moveToFirst");

            int column = cursor.Call<int>("getColumnIndexOrThrow", columnName);
            filePath = cursor.Call<AndroidJavaObject>("getString", column);
        }
        finally
        {
            cursor.Call("close");
        }

        return filePath;
    }
}
}
