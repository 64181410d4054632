/*
 * Describes one file operation on video files (cut, concatenate, delete, copy or move) and
 * converts it to and from a <Job> XML element whose shape depends on the job type. FromXElement
 * reads the Type attribute first, then picks which attributes or child elements to read;
 * ToXElement writes the matching layout, so a job round-trips through the two methods.
 * DurationInMS and Succeeded are not part of that layout; DurationInMS is reported only through
 * StatusNode, with ID and type. Both conversion methods log exceptions and return null instead of
 * throwing.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace RecordingServerBase
{
    public class VideoEditJob
    {
        public  JobTypeEnum JobType { get; set; }
        /// <summary>
        /// For Cut, Copy and Move only the first entry is used; for Delete it lists every file to
        /// remove.
        /// </summary>
        public List<string> SourceFiles { get; set; }
        public string DestinationFile { get; set; }
        /// <summary>
        /// StartTimeInMS and EndTimeInMS are read and written only for Cut jobs.
        /// </summary>
        public int StartTimeInMS { get; set; }
        public int EndTimeInMS { get; set; }

        public long DurationInMS { get; set; }

        public int ID { get; set; }
        public bool Succeeded { get; set; }

        public VideoEditJob()
        {
            DurationInMS = 0;
            ID = 0;
            Succeeded = false;
            // The list starts empty so Concat and Delete jobs built in code can add files without
            // a null check.
            SourceFiles = new List<string>();
        }

        public VideoEditJob(JobTypeEnum type, int id)
            : this()
        {
            JobType = type;
            ID = id;
        }

        /// <summary>
        /// Case-sensitive, and throws on an unknown or null name instead of returning a default.
        /// </summary>
        public static JobTypeEnum JobTypeByName(string name)
        {
            return (JobTypeEnum)Enum.Parse(typeof(JobTypeEnum), name);
        }

        public static string JobTypeName(JobTypeEnum type)
        {
            return type.ToString();
        }

        public static VideoEditJob FromXElement(XElement element)
        {
            try
            {
                // The Type attribute is required: if it is missing or not an exact JobTypeEnum
                // name, the exception is logged and null is returned.
                JobTypeEnum jobType = VideoEditJob.JobTypeByName(element.Attribute("Type").Value);

                int id = 0;
                if (element.Attribute("ID") != null)
                {
                    // ID is optional; a missing or non-numeric value leaves it 0.
                    Int32.TryParse(element.Attribute("ID").Value, out id);
                }

                VideoEditJob ret = null;
                List<string> sourceFiles = null;
                string destinationFile = string.Empty;
                switch (jobType)
                {
                    case JobTypeEnum.Cut:
                        sourceFiles = new List<string>();
                        // Cut reads one SourceFile attribute plus both time attributes, which must
                        // be integers; a missing attribute throws and ends in null.
                        sourceFiles.Add(element.Attribute("SourceFile").Value);
                        destinationFile = element.Attribute("DestinationFile").Value;
                        int startTimeInMS = Int32.Parse(element.Attribute("StartTimeInMS").Value);
                        int endTimeInMS = Int32.Parse(element.Attribute("EndTimeInMS").Value);

                        ret = new VideoEditJob(jobType, id) { SourceFiles = sourceFiles, DestinationFile = destinationFile, StartTimeInMS = startTimeInMS, EndTimeInMS = endTimeInMS };
                        break;
                    case JobTypeEnum.Concat:
                        sourceFiles = new List<string>();
                        // Concat reads source files from SourceFile child elements in document
                        // order, which is the order kept in the list; an element with none gives
                        // an empty list.
                        foreach (XElement sourceFileElement in element.Elements("SourceFile"))
                        {
                            sourceFiles.Add(sourceFileElement.Value);
                        }
                        destinationFile = element.Attribute("DestinationFile").Value;

                        ret = new VideoEditJob(jobType, id) { SourceFiles = sourceFiles, DestinationFile = destinationFile };
                        break;
                    // Delete jobs have no destination; each File child becomes one entry in
                    // SourceFiles.
                    case JobTypeEnum.Delete:
                        List<string> filesToDelete = new List<string>();
                        foreach (XElement deleteElement in element.Elements("File"))
                        {
                            filesToDelete.Add(deleteElement.Value);
                        }

                        ret = new VideoEditJob(jobType, id) { SourceFiles = filesToDelete };
                        break;
                    case JobTypeEnum.Copy:
                        sourceFiles = new List<string>();
                        sourceFiles.Add(element.Attribute("SourceFile").Value);
                        destinationFile = element.Attribute("DestinationFile").Value;

                        ret = new VideoEditJob(jobType, id) { SourceFiles = sourceFiles, DestinationFile = destinationFile };
                        break;
                    case JobTypeEnum.Move:
                        sourceFiles = new List<string>();
                        sourceFiles.Add(element.Attribute("SourceFile").Value);
                        destinationFile = element.Attribute("DestinationFile").Value;

                        ret = new VideoEditJob(jobType, id) { SourceFiles = sourceFiles, DestinationFile = destinationFile };
                        break;
                    default:
                        break;
                }
                return ret;
            }
            catch (Exception ex)
            {
                Resource.Logger.Add("VideoEditJob", "FromXElement", ex.ToString(), LogLevelType.Error);
            }

            return null;
        }

        public static XElement ToXElement(VideoEditJob videoEditJob)
        {
            try
            {
                XElement element = new XElement("Job");
                element.Add(new XAttribute("ID", videoEditJob.ID));
                element.Add(new XAttribute("Type", VideoEditJob.JobTypeName(videoEditJob.JobType)));

                switch (videoEditJob.JobType)
                {
                    case JobTypeEnum.Cut:
                        // A Cut, Copy or Move job with an empty SourceFiles list throws here,
                        // which is logged and becomes a null result.
                        element.Add(new XAttribute("SourceFile", videoEditJob.SourceFiles[0]));
                        element.Add(new XAttribute("DestinationFile", videoEditJob.DestinationFile));
                        element.Add(new XAttribute("StartTimeInMS", videoEditJob.StartTimeInMS));
                        element.Add(new XAttribute("EndTimeInMS", videoEditJob.EndTimeInMS));
                        break;
                    case JobTypeEnum.Concat:
                        // Concat and Delete write files as child elements rather than attributes,
                        // matching what FromXElement reads.
                        element.Add(new XAttribute("DestinationFile", videoEditJob.DestinationFile));
                        foreach (string sourceFile in videoEditJob.SourceFiles)
                        {
                            element.Add(new XElement("SourceFile", sourceFile));
                        }
                        break;
                    case JobTypeEnum.Delete:
                        foreach (string file in videoEditJob.SourceFiles)
                        {
                            element.Add(new XElement("File", file));
                        }
                        break;
                    case JobTypeEnum.Copy:
                        element.Add(new XAttribute("SourceFile", videoEditJob.SourceFiles[0]));
                        element.Add(new XAttribute("DestinationFile", videoEditJob.DestinationFile));
                        break;
                    case JobTypeEnum.Move:
                        element.Add(new XAttribute("SourceFile", videoEditJob.SourceFiles[0]));
                        element.Add(new XAttribute("DestinationFile", videoEditJob.DestinationFile));
                        break;
                    default:
                        return null;
                }

                return element;
            }
            catch (Exception ex)
            {
                Resource.Logger.Add("VideoEditJob", "ToXElement", ex.ToString(), LogLevelType.Error);
            }

            return null;
        }

        /// <summary>
        /// Builds a new summary element on each read, e.g. &lt;Job ID="4" Type="Concat"
        /// Duration="0" /&gt; for a fresh Concat job with ID 4.
        /// </summary>
        public XElement StatusNode
        {
            get
            {
                XElement element = new XElement("Job");
                element.Add(new XAttribute("ID", ID));
                element.Add(new XAttribute("Type", VideoEditJob.JobTypeName(JobType)));
                element.Add(new XAttribute("Duration", DurationInMS));

                return element;
            }
        }

        public enum JobTypeEnum
        {
            Cut,
            Concat,
            Delete,
            Copy,
            Move
        }


    }
}
