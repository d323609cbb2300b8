/*
 * Shows platform Guide message boxes, either a single Okay box or one whose buttons come from a
 * list of options, and runs the matching callback when the box closes. The multi-button path keeps
 * the options and a cancel callback in static fields, which MultiSelected reads when the
 * asynchronous box closes, so only one box's callbacks are held at a time. Both paths drop null or
 * empty messages and show nothing while the Guide is already visible.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.GamerServices;

namespace StereoStudio
{
  /// <summary>
  /// The method to be called from a messaging confirmation or cancel.
  /// </summary>
  public delegate void Callback();

  public class Messaging
  {
    #region Callback
    /// <summary>
    /// The cancel method.
    /// </summary>
    private static Callback mcancel;
    #endregion
    /// <summary>
    /// The option list.
    /// </summary>
    private static List<MessagingOption> moptions;

    public static void Show(MessageBoxIcon type, string message)
    {
      // A null or empty message, or one arriving while the Guide is showing, is dropped rather
      // than queued.
      if (message != null && !message.Equals("")&& !Guide.IsVisible )
      {
        // Messages over 255 characters are cut to their first 255, so a 300-character message
        // loses its last 45.
        if (message.Length > 255)
        {
          message = message.Substring(0, 255);
        }
        // The icon picks the title; any other icon value falls through the switch and no box is
        // shown.
        switch (type)
        {
          case (MessageBoxIcon.None):
            Guide.BeginShowMessageBox("Information", message, new string[] { "Okay" }, 0, type, new AsyncCallback(SingleSelected), null);
            break;
          case (MessageBoxIcon.Warning):
            Guide.BeginShowMessageBox("Warning", message, new string[] { "Okay" }, 0, type, new AsyncCallback(SingleSelected), null);
            break;
          case (MessageBoxIcon.Error):
            Guide.BeginShowMessageBox("Error", message, new string[] { "Okay" }, 0, type, new AsyncCallback(SingleSelected), null);
            break;
          case (MessageBoxIcon.Alert):
            Guide.BeginShowMessageBox("Alert", message, new string[] { "Okay" }, 0, type, new AsyncCallback(SingleSelected), null);
            break;
        }
      }
    }

    /// <summary>
    /// Only completes the asynchronous call; the answer is discarded because there is just one
    /// button.
    /// </summary>
    private static void SingleSelected(IAsyncResult result)
    {
      Guide.EndShowMessageBox(result);
    }

    public static void Show(MessageBoxIcon type, string message, List<MessagingOption> options, Callback cancel)
    {
      if (message != null && !message.Equals(""))
      {
        // The options and cancel callback are stored only when this box opens, so a call made
        // while a box is open leaves the callbacks the open box will run.
        if (!Guide.IsVisible)
        {
          moptions = options;
          mcancel = cancel;
          if (message.Length > 255)
          {
            message = message.Substring(0, 255);
          }
          // Buttons keep the order of the options list, so the index returned by the box indexes
          // moptions directly.
          string[] buttons = new string[options.Count];
          for (int i = 0; i < options.Count; i++)
          {
            buttons[i] = options[i].Text;
          }
          switch (type)
          {
            case (MessageBoxIcon.None):
              Guide.BeginShowMessageBox("Information", message, buttons, 0, type, new AsyncCallback(MultiSelected), null);
              break;
            case (MessageBoxIcon.Warning):
              Guide.BeginShowMessageBox("Warning", message, buttons, 0, type, new AsyncCallback(MultiSelected), null);
              break;
            case (MessageBoxIcon.Error):
              Guide.BeginShowMessageBox("Error", message, buttons, 0, type, new AsyncCallback(MultiSelected), null);
              break;
            case (MessageBoxIcon.Alert):
              Guide.BeginShowMessageBox("Alert", message, buttons, 0, type, new AsyncCallback(MultiSelected), null);
              break;
          }
        }
      }
    }

    private static void MultiSelected(IAsyncResult result)
    {
      // A null answer means the box was dismissed without a button, which runs the stored cancel
      // callback instead.
      int? answer = Guide.EndShowMessageBox(result);
      if (answer.HasValue)
      {
        // An option with a null callback just closes the box.
        if (moptions[answer.Value].Callback != null)
        {
          moptions[answer.Value].Callback();
        }
      }
      else
      {
        if (mcancel != null)
        {
          mcancel(); // Cancel callback()
        }
      }
    }
  }

  /// <summary>
  /// A messageing option.
  /// </summary>
  public class MessagingOption
  {
    private string text;
    private Callback callback;

    /// <summary>
    /// Pairs a button label with the callback run when that button is picked; neither can change
    /// after construction.
    /// </summary>
    public MessagingOption(string text, Callback callback)
    {
      this.text = text;
      this.callback = callback;
    }

    public string Text
    {
      get
      {
        return text;
      }
    }

    public Callback Callback
    {
      get
      {
        return callback;
      }
    }
  }
}
