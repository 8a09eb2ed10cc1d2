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

namespace App.Hosting
{
    internal class ApplicationCollectionWrapper : IVirtualDirectoryProvider, IConfigItemCollection<ConfigItem>, IEnumerable<ConfigItem>, IEnumerable
    {
        private Microsoft.Web.Hosting.ApplicationCollection _applications;

        public ApplicationCollectionWrapper(Microsoft.Web.Hosting.ApplicationCollection applications)
        {
            _applications = applications;
        }

        public IEnumerator<ConfigItem> GetEnumerator()
        {
            // Items are copied into a list so the returned enumerator does not read the live
            // collection.
            List<ConfigItem> items = new List<ConfigItem>();
            foreach (Microsoft.Web.Hosting.Application application in _applications)
            {
                items.Add(new ApplicationWrapper(application));
            }
            return items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
