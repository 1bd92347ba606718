using Core.Enums;
using System.Collections.Generic;
using System.Text;
using System;

/// <summary>
/// One server request with the resource deltas it caused, tracked until the request is handled.
/// </summary>
public class RequestAndGlobalResponse
{
    public class GlobalResponseAndValue
    {
        public GlobalResponseType globalResponseType;
        /// <summary>
        /// Разница между новым и старым значением у ресурса.
        /// Новое - старое. Если осталось то же самое (без покупок/трат) - будет 0
        /// </summary>
        public int valueDiff;

        public override string ToString()
        {
            return String.Format("{{{0}, {1}}}", globalResponseType, valueDiff);
        }
    }

    public List<GlobalResponseAndValue> globalResponses;

    /// <summary>
    /// Shared static builder: ToString is not reentrant and must only be called from one thread.
    /// </summary>
    private static StringBuilder sb = new StringBuilder();

    private DateTime timeStamp;

    private RequestType request;
    private bool handled;
    private bool isDone;
    private bool isFake;

    /// <summary>
    /// Small preset capacity, since a request usually changes only a few resources.
    /// </summary>
    private const int listsCapacity = 4;

    /// <summary>
    /// Timestamp is taken at construction, i.e. when the request succeeded or the fake entry was
    /// made.
    /// </summary>
    public RequestAndGlobalResponse()
    {
        timeStamp = TimeManager.CurrentTime;
        globalResponses = new List<GlobalResponseAndValue>(listsCapacity);
    }

    public RequestAndGlobalResponse(RequestType request, bool isFake)
        : this()
    {
        this.request = request;
        this.isFake = isFake;
    }

    /// <summary>
    /// Создает рекверст и глоабльный ответ из переданных параметров.
    /// </summary>
    /// <param name="request">Тип запроса</param>
    /// <param name="globalResponse">Тип изменения (резурса) глобального ответа, и дельта (diff).</param>
    public RequestAndGlobalResponse(RequestType request, GlobalResponseAndValue globalResponse, bool isFake = false)
        : this(request, isFake)
    {
        AddGlobalResponse(globalResponse);
    }

    /// <summary>
    /// Создает рекверст и глоабльные ответы из переданных параметров.
    /// </summary>
    /// <param name="request">Тип запроса</param>
    /// <param name="globalResponses">Типы глоабльных ответов и их дельты (diff).</param>
    public RequestAndGlobalResponse(RequestType request, GlobalResponseAndValue[] globalResponses, bool isFake = false)
        : this(request, isFake)
    {
        for (int i = 0; i < globalResponses.Length; i++)
        {
            AddGlobalResponse(globalResponses[i]);
        }
    }

    public RequestType Request { get { return request; } }

    public bool Handled { get { return handled; } }
    public bool IsDone { get { return isDone; } }
    public bool IsFake { get { return isFake; } }

    public void AddGlobalResponse(GlobalResponseAndValue globalResponse)
    {
        globalResponses.Add(globalResponse);
    }

    /// <summary>
    /// Добавляет и возвращает новый GlobalResponseAndValue.
    /// </summary>
    /// <param name="globalResponseType">Тип изменение ресурса</param>
    /// <param name="valueDiff">дельта ресурса</param>
    public GlobalResponseAndValue AddGlobalResponse(GlobalResponseType globalResponseType, int valueDiff)
    {
        GlobalResponseAndValue globResp = new GlobalResponseAndValue()
        {
            globalResponseType = globalResponseType,
            valueDiff = valueDiff
        };
        globalResponses.Add(globResp);

        return globResp;
    }

    /// <summary>
    /// Обработчик рекверста и его глоабльных ответов (globalResponse).
    /// </summary>
    public void HandleIt()
    {
        if (Handled)
        {
            UnityEngine.Debug.LogWarning("RGR can't be handled again." + "\n" + this);
            return;
        }

        handled = true;
    }

    /// <summary>
    /// Заканчивает обработку рекверста и его глоабльных ответов (globalResponse).
    /// Где-то используется для того, чтобы вставить перерыв посреди цепочки обработки ответов.
    /// Проверить: BfMinigameManager.LoseGame()
    /// </summary>
    public void DoneIt()
    {
        if (IsDone)
        {
            UnityEngine.Debug.LogWarning("RGR can't be done again." + "\n" + this);
            return;
        }

        isDone = true;
    }

    public override string ToString()
    {
        sb.Clear();
        sb.Append("RGR");
        if (IsFake)
        {
            sb.Append(" >FAKE<");
        }
        sb.Append(" - Time Stamp: " + timeStamp);
        sb.Append(", Request: " + Request);
        sb.Append(", Global Responses and value diffs: { ");
        if (globalResponses == null)
        {
            sb.Append("null");
        }
        else
        {
            for (int i = 0; i < globalResponses.Count; i++)
            {
                if (i < globalResponses.Count - 1)
                {
                    sb.Append(globalResponses[i] + ", ");
                }
                else
                {
                    sb.Append(globalResponses[i]);
                }
            }
        }
        sb.Append(" }, handled: " + Handled);
        sb.Append(", isDone: " + IsDone);

        return sb.ToString();
    }
}
