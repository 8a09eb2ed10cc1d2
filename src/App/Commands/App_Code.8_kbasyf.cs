using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Xml.XPath;
using aab;
using Access;
using ach;
using an;
using AppPools;
using ApplicationAccess;
using cg;
using Commands;
using d;
using dc;
using Deployment.Resources;
using Deployment.Session;
using Deployment.Sql2;
using DeploymentErrors3;
using FileStreams;
using fn;
using FtpTransport;
using Fusion;
using fy;
using gv;
using hf;
using IisMetadata;
using Keys;
using kr;
using Levels;
using lk;
using ml;
using mr;
using NativeMethods;
using nb;
using oo;
using Operations;
using pa;
using PathGuards;
using pe;
using Providers4;
using Sequences;
using SettingTypes;
using States;
using Streams;
using Stubs;
using SyncEngine;
using TargetAttributes;
using TransactedDatabase;
using Tracing3;
using tn;
using vr;
using Virtuals;
using xe;
using xq;
using yk;
using yp;
using yy;
using zz;
using DeploymentException = Microsoft.Web.Deployment.DeploymentException;

namespace App.Streams
{
    internal abstract class EnumeratorStreamBase : App.SqlScripts.SqlScriptProviderBase
    {
        /// <summary>
        /// The enumerator is owned by this object and is disposed once in Dispose; the stream
        /// adapter reads from the same enumerator, so only one stream can consume the lines.
        /// </summary>
        private IEnumerator<string> _lines;
        private string _separator;

        protected EnumeratorStreamBase(DeploymentContext context, IEnumerable<string> lines, string separator) : base(context)
        {
            _lines = lines.GetEnumerator();
            _separator = separator;
        }

        public override void GetAttributes(AttributeWriter writer)
        {
        }

        public override AccessFlags EntryFlags
        {
            get { return AccessFlags.HasStream; }
        }

        public override long StreamLength
        {
            // Length is reported as zero because the content is produced lazily and its size is
            // not known in advance.
            get { return 0L; }
        }

        public override Stream GetStream()
        {
            return new StringStreamAdapter(_lines, _separator);
        }

        protected override void Dispose(bool disposing)
        {
            try
            {
                if (_lines != null)
                {
                    _lines.Dispose();
                    _lines = null;
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }
    }
}
