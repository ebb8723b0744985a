/*
 * Returns, as plain text, the product version of the assembly that contains Startup and the last
 * write time of that assembly's file.
 */
using System;
using System.Reflection;
using Microsoft.AspNetCore.Mvc;
using System.Diagnostics; // Required for FileVersionInfo
using System.IO;

namespace RevenueCompanionSuite.WebApi.Controllers
{
    public class MetaController : BaseApiController
    {
        /// <summary>
        /// The leading slash makes this route absolute, so any route prefix from the base class is
        /// not added.
        /// </summary>
        [HttpGet("/info")]
        public ActionResult<string> Info()
        {
            var executingAssembly = typeof(Startup).Assembly;
            // GetLastWriteTime gives local time.
            var buildTime = System.IO.File.GetLastWriteTime(executingAssembly.Location);
            var version = FileVersionInfo.GetVersionInfo(executingAssembly.Location).ProductVersion;
            return Ok($"Version: {version}, Last Updated: {buildTime}");
        }
    }
}
