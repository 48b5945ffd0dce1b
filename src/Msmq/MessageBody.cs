/*
 * Defines the MSMQ push text format "TypeFullName,json". Serialize prefixes a value's JSON with
 * its type's full name and a comma. Parse splits the text at the first comma back into ContentType
 * and Content.
 */
using System;
using System.Text;
using ServiceStack.Text;

namespace Raldatro.Framework.Queuing.Msmq
{
    public class MessageBody
    {
        public string ContentType { get; set; }
        public string Content { get; set; }
        public static string Serialize<T>(T context)
        {
            StringBuilder str = new StringBuilder();
            str.Append(typeof(T).FullName);
            str.Append(',');
            str.Append(JsonSerializer.SerializeToString(context));
            return str.ToString();
        }
        public static MessageBody Parse(string context)
        {
            if (context == null) throw new ArgumentNullException("context");
            // Only the first comma splits, so commas inside the JSON stay in Content. For example,
            // "A.B,{\"x\":1,\"y\":2}" gives ContentType "A.B".
            var index = context.IndexOf(',');
            if (index == -1) throw new FormatException("格式错误");
            return new MessageBody
            {
                ContentType = context.Substring(0, index),
                Content = context.Substring(index + 1)
            };
        }
    }
}
